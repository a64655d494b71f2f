/*
 * Builds a commit record that chains to a parent by hash. The constructor sets the state to New
 * and the version to 1.0.0.0. GenerateCommitHash must be called before Hash or CommitTreeHash are
 * read, since only it sets them.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace Hydrogen.Net.Core.Models.Audit
{
    public class Commit
    {
        public Commit(Guid user, CommitData commitTree, string parentHash)
        {
            Init();
            CommitTree = commitTree;
            ParentHash = parentHash;
            User = user;
        }

        private void Init()
        {
            CommitState = CommitState.New;
            Version = new Version("1.0.0.0");
        }

        public Version Version { get; private set; }
        public CommitState CommitState { get; set; }
        public CommitData CommitTree { get; private set; }
        public string Hash { get; set; }
        public string ParentHash { get; set; }
        public string CommitTreeHash { get; set; }
        public Guid User { get; set; }

        public void GenerateCommitHash()
        {
            // The tree hash is recomputed on every call, so Hash reflects the tree's current
            // contents.
            CommitTreeHash = CommitTree.ComputeHash();
            StringBuilder sb = new StringBuilder();
            sb.Append($"commit_tree {CommitTreeHash}\n");
            // A commit with no parent hash, such as the first one, writes the literal text "NIL"
            // here.
            sb.Append($"parent {ParentHash ?? "NIL"}\n");
            sb.Append($"author {User}");

            var sha1 = SHA1.Create();
            var arr = Encoding.UTF8.GetBytes(sb.ToString());
            var hashArr = sha1.ComputeHash(arr);
            // SHA-1 gives 20 bytes, which become a 40-character lowercase hex string.
            Hash = ByteArrayToString(hashArr);
        }

        private string ByteArrayToString(byte[] ba)
        {
            // Each byte becomes two lowercase hex digits: 0x0A gives "0a", and 0xFF gives "ff".
            var hex = new StringBuilder(ba.Length * 2);
            foreach (var b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }
    }
}
