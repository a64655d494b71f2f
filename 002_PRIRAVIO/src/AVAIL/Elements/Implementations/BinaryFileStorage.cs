using AVAIL.Elements.Interfaces;
using AVAIL.Elements.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace AVAIL.Elements.Implementations
{
	public class BinaryFileStorage : IFileStorage, IDisposable
	{
		private readonly FileSystemWatcher _watcher; // Filesystem watcher for monitoring file changes in the root folder

		private readonly BinaryFileStorageConfiguration _configuration; // Configuration for the binary file storage, including base path and capacity

		private readonly Timer _debounceTimer; // Timer for debouncing file change events to prevent multiple rapid events for the same file
		private readonly ConcurrentDictionary<string, DateTime> _fileEventBuffer; // Buffer to store file change events and their timestamps

		private bool _isWatching = false; // Indicates whether the file system watcher is currently monitoring for changes
		private bool _disposed = false; // Indicates whether the object has been disposed
		private static readonly string _suffix = ".bin"; // Suffix for binary files
		private static readonly string _searchQuery = $"*{_suffix}"; // Search query to filter binary files in the specified directory and subdirectories
		/// <summary>
		/// Static, so timer callbacks of all instances run one at a time.
		/// </summary>
		private static readonly object _watcherLock = new object(); // Lock object to ensure thread-safe access to the watcher and related state
		private static readonly object _folderLock = new object(); // Lock object to ensure thread-safe access to folder operations (creation, validation, etc.)

		/// <summary>
		/// Occurs when there is a filesystem change happening inside the root folder.
		/// Debounced with a configurable threshold.
		/// This debounce time is necessary for some device like iden6, since not all files are present when the event is called.
		/// </summary>
		public event EventHandler<string> FileChanged;

		/// <summary>
		/// Occurs when the watcher notices an issue
		/// </summary>
		public event EventHandler<string> OnError;

		/// <summary>
		/// Initializes a new instance of the <see cref="BinaryFileStorage"/> class.
		/// </summary>
		/// <param name="config">The configuration for storage. Please use the provided static property.</param>
		public BinaryFileStorage(BinaryFileStorageConfiguration config = null)
		{
			_configuration = config ?? BinaryFileStorageConfiguration.Default;

			if (!Directory.Exists(_configuration.BasePath))
			{
				// The lock is static, so creation is serialized across all instances; the second
				// Exists check skips a folder another thread just created.
				lock (_folderLock)
				{
					if (!Directory.Exists(_configuration.BasePath))
					{
						_ = Directory.CreateDirectory(_configuration.BasePath);
					}
				}
			}

			// Only LastWrite changes to .bin files in any subfolder are reported.
			_watcher = new FileSystemWatcher(_configuration.BasePath, _searchQuery)
			{
				IncludeSubdirectories = true,
				NotifyFilter = NotifyFilters.LastWrite
			};

			// Created disarmed; StartWatching arms it.
			_debounceTimer = new Timer(DebounceTimerCallback, string.Empty, Timeout.Infinite, Timeout.Infinite);
			_fileEventBuffer = new ConcurrentDictionary<string, DateTime>();
		}

		/// <summary>
		/// Saves the specified <see cref="PluginProject"/>, <see cref="Project"/>, <see cref="Element"/>, and <see cref="ElementInstance"/> objects to disk.
		/// </summary>
		/// <param name="pluginProject">The plugin project object to save.</param>
		/// <param name="project">The project object to save.</param>
		/// <param name="elements">The elements to save.</param>
		/// <param name="instances">The instances to save.</param>
		/// <returns>The path of the saved file.</returns>
		public string Save(PluginProject pluginProject, Project project, IEnumerable<Element> elements, IEnumerable<ElementInstance> instances)
		{
			if (pluginProject == null)
			{
				throw new ArgumentNullException(nameof(pluginProject));
			}

			if (project == null)
			{
				throw new ArgumentNullException(nameof(project));
			}

			if (elements == null)
			{
				throw new ArgumentNullException(nameof(elements));
			}

			if (instances == null)
			{
				throw new ArgumentNullException(nameof(instances));
			}

			DirectoryInfo di = GetFolder(pluginProject.Version, project.Id.ToString());

			// The folder must exist before the capacity check, because listing files in a missing
			// directory throws.
			ValidateFolder(di);
			// Runs before the write, so the new file is never the one counted or deleted.
			CheckForCapacity(di);

			byte[] byteArray = BinarySerializer.Serialize(pluginProject, project, elements, instances);

			string filePath = GetNextAvailablePath(di);

			File.WriteAllBytes(filePath, byteArray);

			return filePath;
		}

		/// <summary>
		/// Loads the paths to the files from the file system order by creation date with the most oldest one first. Little runtime performance hit possible.
		/// </summary>
		/// <returns>All file paths.</returns>
		public IEnumerable<string> LoadFilesFromDisk()
		{
			// Lists every version and project folder under the base path, oldest first.
			DirectoryInfo di = new DirectoryInfo(_configuration.BasePath);
			return GetFilesFromFolder(di);
		}

		/// <summary>
		/// Chanages the starting state of the Watcher to "Listening" and adds the filesystem event function.
		/// </summary>
		public void StartWatching()
		{
			lock (_watcherLock)
			{
				if (_isWatching)
				{
					return;
				}

				// The flag stops repeated starts from subscribing the handlers twice.
				_isWatching = true;
				_watcher.Changed += OnFileChanged;
				_watcher.Error += OnWatchError;
				_watcher.EnableRaisingEvents = true;
				// The first scan runs at once, and each later one is scheduled by the callback
				// itself.
				_debounceTimer.Change(0, Timeout.Infinite);
			}
		}

		/// <summary>
		/// Loads the specified binary file and deserializes its content into the corresponding <see cref="PluginProject"/>, <see cref="Project"/>, <see cref="Element"/>, and <see cref="ElementInstance"/> objects.
		/// </summary>
		/// <param name="path">The path of the binary file to load.</param>
		/// <param name="pluginProject">The deserialized plugin project object.</param>
		/// <param name="project">The deserialized project object.</param>
		/// <param name="elements">The deserialized elements.</param>
		/// <param name="instances">The deserialized instances.</param>
		public void Load(string path, out PluginProject pluginProject, out Project project, out IEnumerable<Element> elements, out IEnumerable<ElementInstance> instances)
		{
			if (string.IsNullOrWhiteSpace(path))
			{
				// A whitespace-only path is rejected here as well as null.
				throw new ArgumentNullException(nameof(path));
			}

			BinarySerializer.Deserialize(File.ReadAllBytes(path), out pluginProject, out project, out List<Element> outElements, out List<ElementInstance> outInstances);
			elements = outElements;
			instances = outInstances;
		}

		/// <summary>
		/// Chanages the starting state of the Watcher to "Not Listening" and removes the filesystem event function.
		/// </summary>
		public void StopWatching()
		{
			lock (_watcherLock)
			{
				if (!_isWatching)
				{
					return;
				}

				_isWatching = false;
				// Events are switched off before the handlers are removed.
				_watcher.EnableRaisingEvents = false;
				_watcher.Changed -= OnFileChanged;
				_watcher.Error -= OnWatchError;
				_debounceTimer.Change(Timeout.Infinite, Timeout.Infinite);
			}
		}

		/// <summary>
		/// Executes tasks with defining the state of the object to "Disposed"
		/// </summary>
		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Executes a disposing pattern
		/// </summary>
		/// <param name="disposing">if true starts Disposing instead of Finalize</param>
		protected virtual void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

			// Managed members are touched only on explicit disposal, never from the finalizer.
			if (disposing)
			{
				StopWatching();
				_watcher?.Dispose();
				_debounceTimer?.Dispose();
			}

			_disposed = true;
		}

		/// <summary>
		/// Executes Disposing with Finalize
		/// </summary>
		~BinaryFileStorage()
		{
			Dispose(disposing: false);
		}

		/// <summary>
		/// Gets the next available path
		/// </summary>
		/// <param name="di"></param>
		/// <returns></returns>
		private string GetNextAvailablePath(DirectoryInfo di)
		{
			// The GUID keeps names unique when several saves fall in the same second.
			return Path.Combine(di.FullName, $"{DateTime.Now:yyyyMMddhhmmss}_{Guid.NewGuid()}{_suffix}");
		}

		/// <summary>
		/// Validates a folder
		/// </summary>
		/// <param name="di"></param>
		private void ValidateFolder(DirectoryInfo di)
		{
			if (!di.Exists)
			{
				lock (_folderLock)
				{
					if (!di.Exists)
					{
						_ = Directory.CreateDirectory(di.FullName);
					}
				}
			}
		}

		/// <summary>
		/// checks for the capacity
		/// </summary>
		/// <param name="directoryInfo"></param>
		private void CheckForCapacity(DirectoryInfo directoryInfo)
		{
			List<string> files = GetFilesFromFolder(directoryInfo);

			// Only the oldest file is deleted, so a folder holding more than Capacty files shrinks
			// by just one per save. The count includes files in subfolders.
			if (files.Count >= _configuration.Capacty)
			{
				File.Delete(files.First());
			}
		}

		/// <summary>
		/// Gets all files from the folder
		/// </summary>
		/// <param name="directoryInfo"></param>
		/// <returns></returns>
		private List<string> GetFilesFromFolder(DirectoryInfo directoryInfo)
		{
			// Oldest creation time comes first; CheckForCapacity and LoadFilesFromDisk rely on
			// this order.
			return directoryInfo.GetFiles(_searchQuery, SearchOption.AllDirectories)
				.OrderBy(e => e.CreationTime)
				.Select(e => e.FullName)
				.ToList();
		}

		/// <summary>
		/// Gets a folder
		/// </summary>
		/// <param name="version">version number of the file</param>
		/// <param name="projectId">ID of the project</param>
		/// <returns></returns>
		private DirectoryInfo GetFolder(string version, string projectId)
		{
			// Layout is BasePath, then version, then project id; the version string becomes a path
			// segment.
			return new DirectoryInfo(Path.Combine(_configuration.BasePath, version, projectId));
		}

		/// <summary>
		/// Executed when the watcher has an error
		/// </summary>
		/// <param name="sender">The caller</param>
		/// <param name="e">Argument object for the errors event</param>
		private void OnWatchError(object sender, ErrorEventArgs e)
		{
			OnError?.Invoke(this, e.GetException()?.Message ?? "Unknown error with FileSystemWatcher.");
		}

		/// <summary>
		/// Executed when a change to a file is noticed
		/// </summary>
		/// <param name="sender">the caller</param>
		/// <param name="e">the event object</param>
		private void OnFileChanged(object sender, FileSystemEventArgs e)
		{
			// Repeated changes to one path collapse into one entry holding the latest time.
			_fileEventBuffer.AddOrUpdate(
				e.FullPath,
				DateTime.UtcNow,
				(key, oldValue) => DateTime.UtcNow);
		}

		/// <summary>
		/// Executed when the watcher notices a filesystemchange
		/// </summary>
		private void DebounceTimerCallback(object state)
		{
			lock (_watcherLock)
			{
				if (!_isWatching)
				{
					return;
				}

				// Disarmed while the buffer is scanned so ticks never overlap, then re-armed once at
				// the end.
				_debounceTimer.Change(Timeout.Infinite, Timeout.Infinite);

				DateTime now = DateTime.UtcNow;
				// A path qualifies only once no further change has arrived for NotificationTime,
				// because each change resets its timestamp. Since the timer polls every
				// NotificationTime, a notice comes between one and about two intervals after the
				// last change. With 500 ms, changes at 0 and 300 ms fire at the first tick after
				// 800 ms.
				List<string> filesToInvoke = _fileEventBuffer.Where(entry => (now - entry.Value).TotalMilliseconds > _configuration.NotificationTime)
					.Select(entry => entry.Key)
					.ToList();

				foreach (string filePath in filesToInvoke)
				{
					if (!_fileEventBuffer.TryRemove(filePath, out DateTime timestamp))
					{
						continue;
					}

					try
					{
						FileChanged?.Invoke(this, filePath);
					}
					catch (Exception)
					{
						// If an exception occurs, add the item back to the buffer
						_ = _fileEventBuffer.TryAdd(filePath, timestamp);
					}
				}

				if (_isWatching)
				{
					_debounceTimer.Change(_configuration.NotificationTime, Timeout.Infinite);
				}
			}
		}
	}
}
