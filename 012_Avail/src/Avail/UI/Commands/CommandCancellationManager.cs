using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using AVAIL.UI.Core.Commands;


namespace Avail.UI.Commands
{
    /// <summary>
    /// Singleton class that helps to control selection change events and cancel asynchronous events when necessary.
    /// </summary>
    public sealed class CommandCancellationManager
    {
        /// <summary>
        /// Maps a command name to its live tokens keyed by each token's GUID. The outer map is a
        /// plain Dictionary, so every access to it takes a lock on the map itself.
        /// </summary>
        Dictionary<string, ConcurrentDictionary<Guid, CancellationTokenWrapper>> mTokenDictionary;
        private static CommandCancellationManager mInstance = null;
        private static readonly object padlock = new object();
        /// <summary>
        /// Maps a cancel type to the command names it cancels. CancelCommands throws
        /// KeyNotFoundException for any type not listed here.
        /// </summary>
        Dictionary<string, List<string>> cancelLookup = new Dictionary<string, List<string>>()
        {
            { "OnSelectionChange", new List<string> {"OnSelectionChange"}}
        };

        /// <summary>
        /// The default constructor
        /// </summary>
        CommandCancellationManager()
        {
            mTokenDictionary = new Dictionary<string, ConcurrentDictionary<Guid, CancellationTokenWrapper>>();
        }

        /// <summary>
        /// Static method that returns the singleton instance
        /// </summary>
        public static CommandCancellationManager Instance
        {
            get
            {
                // The lock keeps two threads from each building an instance on first access. Every
                // call takes the lock, not only the first one.
                lock (padlock)
                {
                    if (mInstance == null)
                    {
                        mInstance = new CommandCancellationManager();
                    }
                    return mInstance;
                }
            }
        }

        /// <summary>
        /// Adds a command to the management list
        /// </summary>
        /// <param name="name">The command name</param>
        /// <param name="token">The command's cancellation token</param>
        public void AddOrUpdateCommand(string name, CancellationTokenWrapper token)
        {
            // An existing name keeps its bag and the token is added or replaces the one with the
            // same GUID.
            lock (mTokenDictionary)
            {
                if (mTokenDictionary.ContainsKey(name))
                {
                    mTokenDictionary[name].AddOrUpdate(token.GUID, token, (key, existingVal) =>
                    {
                        return token;
                    });
                }
                else
                {
                    // The first token for a name creates its bag. Names are never removed, so empty
                    // bags stay after cancellation.
                    ConcurrentDictionary<Guid, CancellationTokenWrapper> bag = new ConcurrentDictionary<Guid, CancellationTokenWrapper>();
                    bag.TryAdd(token.GUID, token);
                    mTokenDictionary.Add(name, bag);
                }
            }
        }

        /// <summary>
        /// Cancels and removes all commands
        /// </summary>
        public void CancelAllCommands()
        {
            // ConcurrentDictionary enumeration tolerates removal during the loop, so each token is
            // cancelled and dropped in one pass.
            lock (mTokenDictionary)
            {
                foreach (var item in mTokenDictionary)
                {
                    foreach (var subItem in item.Value)
                    {
                        subItem.Value.Cancel();
                        CancellationTokenWrapper _;
                        item.Value.TryRemove(subItem.Key, out _);
                    }
                }
            }
        }

        /// <summary>
        /// Cancels and removes all commands of a certain type
        /// </summary>
        /// <param name="type">The type of command to cancel</param>
        public void CancelCommands(string type)
        {
            // One type can fan out to several command names. Names with no registered tokens are
            // skipped.
            foreach (string item in cancelLookup[type])
            {
                ConcurrentDictionary<Guid, CancellationTokenWrapper> dict = null;
                lock (mTokenDictionary)
                {
                    if (mTokenDictionary.ContainsKey(item))
                    {
                        dict = mTokenDictionary[item];
                    }
                }
                if (dict != null)
                {
                    // Tokens added by another thread during this loop may or may not be seen,
                    // since the enumeration is not a snapshot.
                    foreach (var subItem in dict)
                    {
                        subItem.Value.Cancel();
                        CancellationTokenWrapper _;
                        dict.TryRemove(subItem.Key, out _);
                    }
                }
            }
        }
        
        /// <summary>
        /// Cancels the command with the given unique identifier
        /// </summary>
        public bool RemoveCommand(Guid guid)
        {
            // find it and cancel it
            lock (mTokenDictionary)
            {
                mTokenDictionary
                    .SelectMany(tuples => tuples.Value, (tuples, tokens) => new { tuples, tokens })
                    .Where(a => a.tokens.Value.GUID.Equals(guid))
                    .Select(a => a.tokens.Value)
                    .FirstOrDefault()?.Cancel();
            }

            // The result is true whether or not a token with this GUID was found.
            return true;
        }

    }
}
