/*
 * Represents one sync message segment and moves segments between file queues and the database.
 * Segments are written as DataContract XML, one per line, into .pdcs files under a common
 * application-data folder. Queries read only the oldest file of the registration or outbound
 * folder, turn each line back into a segment, then filter the list in memory. Registration files
 * hold one segment each, are written under a static lock and are deleted as soon as they are read.
 * Database writes go through DataSyncContext as upserts keyed on DatabaseKey or as status updates.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;
using Avail.Sync.Extensions;
using Common.Logging;

namespace Avail.Sync.DataStore.RefData
{
	/// <summary>
	/// Only [DataMember] properties are written by the shared serializer, so DcsJobID and the
	/// Changes set itself never reach a queue file; the changes travel inside Data instead.
	/// </summary>
	[DataContract]
	public class MessageSegment
	{

		private Guid _databaseKey;
		private string _agentID;
		private string _userID;
		private Guid _accountId;
		private Guid? _objectKey;
		private RefData<SegmentType> _type;
		private RefData<ActionType> _changeType;
		private RefData<SegmentStatus> _segmentStatus;
		private bool _isOutbound;
		private bool _removeOnTransmit;
		private DateTime _createdDateTime;
		private Guid? _transactionID;
		/// <summary>
		/// Not a data member, so it is lost when a segment passes through a queue file, but
		/// SaveSegments and Convert still copy it to the row.
		/// </summary>
		private Guid? _dcsJobID;
		private int _transactionCount;
		private int _sourceVersion;
		/// <summary>
		/// Held as a set and exposed both directly through Changes and as XML through Data. A
		/// segment read back through Data always has a non-null set, while a constructed one may
		/// hold null.
		/// </summary>
		private HashSet<Change> _changes;

		public const int DEFAULT_SOURCE_VERSION = 0;
		public const int DEFAULT_TRANS_COUNT = 0;
		/// <summary>
		/// Sequence given to segments built without one.
		/// </summary>
		public const int DEFAULT_SEQUENCE = -1;
		public const bool OUTBOUND = true;
		public const bool INBOUND = false;
		public const bool REMOVE_ON_TRANSMIT = true;
		public const bool KEEP_AFTER_TRANSMIT = false;
		/// <summary>
		/// Static, so SaveRegistration calls from every thread in the process take turns writing
		/// registration files.
		/// </summary>
		private static readonly Object _locker = new Object();
		/// <summary>
		/// Built once for the type and shared by Serialize and Deserialize.
		/// </summary>
		private static DataContractSerializer serializer = new DataContractSerializer(typeof(MessageSegment));
		// Used for logging to file/not DB
		protected static readonly ILog LOG = LogManager.GetLogger("Priravio.Sync");

		/// <summary>
		/// Folder names under the base path from BuildDirectory; queue files in them end in
		/// PREPROCESS_FILE_EXTENSION.
		/// </summary>
		public static readonly string DIR_REGISTRATIONS = "Registrations";
		public static readonly string DIR_OUTBOUND_CHANGES = "Outbound";
		public static readonly string PREPROCESS_FILE_EXTENSION = "pdcs";

		// Used for proper ordering during table tx marshaling
		private int _sequence = DEFAULT_SEQUENCE;

		#region Property Accessors

		[DataMember]
		public Guid DatabaseKey
		{
			get { return _databaseKey; }
			set { _databaseKey = value; }
		}

		[DataMember]
		public DateTime CreatedDateTime
		{
			get { return _createdDateTime;}
			set { _createdDateTime = value; }
		}

		[DataMember]
		public Guid AccountId
		{
			get { return _accountId; }
			set { _accountId = value; }
		}

		[DataMember]
		public string AgentID
		{
			get { return _agentID; }
			set { _agentID = value; }
		}


		[DataMember]
		public RefData<SegmentType> Type
		{
			get { return _type; }
			set { _type = value; }
		}

		[DataMember]
		public RefData<ActionType> ChangeAction
		{
			get { return _changeType; }
			set { _changeType = value; }
		}

		[DataMember]
		public RefData<SegmentStatus> Status
		{
			get { return _segmentStatus; }
			set { _segmentStatus = value; }
		}

		[DataMember]
		public string UserID
		{
			get { return _userID; }
			set { _userID = value; }
		}

		public Guid? DcsJobID
		{
			get { return _dcsJobID; }
			set { _dcsJobID = value; }
		}

		[DataMember]
		public Guid? ObjectKey
		{
			get	{ return _objectKey; }
			set { _objectKey = value; }
		}

		[DataMember]
		public bool IsOutbound
		{
			get { return _isOutbound; }
			set { _isOutbound = value; }
		}

		[DataMember]
		public bool RemoveOnTransmit
		{
			get { return _removeOnTransmit; }
			set
			{
				_removeOnTransmit = value;
			}
		}

		[DataMember]
		public int Version
		{
			get { return _sourceVersion; }
			set { _sourceVersion = value; }
		}

		/// <summary>
		/// Rebuilt from _changes on every read, as an XML string or an empty string when there are
		/// no changes; setting it parses such a string and replaces the whole set. The serializer
		/// goes through this property, so changes survive a round trip through a file.
		/// </summary>
		[DataMember]
		public string Data
		{
			get { return SerializeChanges(_changes); }
			set { _changes = DeserializeChanges(value); }
		}

		[DataMember]
		public Guid? TransactionID
		{
			get { return _transactionID; }
			set { _transactionID = value; }
		}


		[DataMember]
		public int Sequence
		{
			get { return _sequence; }
			set { _sequence = value; }
		}

		[DataMember]
		public int TransactionCount
		{
			get { return _transactionCount;}
			set { _transactionCount = value; }
		}


		/// <summary>
		/// Changes made to this set show up in Data on its next read.
		/// </summary>
		public HashSet<Change> Changes
		{
			get { return _changes; }
			set { _changes = value; }
		}
		#endregion




		private MessageSegment()
		{
		}

		#region Constructors


		/// <summary>
		/// Builds a new outbound segment with status New and action Unknown. It has no agent,
		/// object, changes or transaction, is removed on transmit, and has version 0, sequence -1
		/// and count 0.
		/// </summary>
		public MessageSegment(string userID, RefData<SegmentType> segmentType)
			: this(userID, null, segmentType, SegmentStatus.New, null, OUTBOUND, REMOVE_ON_TRANSMIT, DEFAULT_SOURCE_VERSION, null,
				   ActionType.Unknown, null, DEFAULT_SEQUENCE, DEFAULT_TRANS_COUNT)
		{
		}

		/// <summary>
		/// Used Explictly by CRM synch, to allow the user to set the create datetime for the segment (use case being that they
		/// removed the record from synch for a month but the data continued to change, allow them to essentially replay those changes at a different date),
		/// </summary>
		/// <param name="userId"></param>
		/// <param name="agentId"></param>
		/// <param name="segmentType"></param>
		/// <param name="segmentStatus"></param>
		/// <param name="isOutbound"></param>
		/// <param name="removeOnTransmit"></param>
		/// <param name="changes"></param>
		/// <param name="changeType"></param>
		/// <param name="userSpecifiedCreateTime"></param>
		public MessageSegment(string userId, string agentId, RefData<SegmentType> segmentType, RefData<SegmentStatus> segmentStatus,
			bool isOutbound, bool removeOnTransmit, HashSet<Change> changes, RefData<ActionType> changeType, DateTime userSpecifiedCreateTime)
			: this(agentId, userId, segmentType, segmentStatus, null, isOutbound, removeOnTransmit, DEFAULT_SOURCE_VERSION, changes,
				   changeType, null, DEFAULT_SEQUENCE, DEFAULT_TRANS_COUNT, userSpecifiedCreateTime)
		{
		}

		/// <summary>
		/// Fills in action Unknown, no transaction, sequence -1 and count 0, then takes the
		/// 13-parameter path.
		/// </summary>
		public MessageSegment(string userID, string agentID, RefData<SegmentType> segmentType, RefData<SegmentStatus> segmentStatus,
			Guid? objectKey, bool isOutbound, bool removeOnTransmit, int version, HashSet<Change> changes)
			: this(userID, agentID, segmentType, segmentStatus, objectKey, isOutbound, removeOnTransmit, version, changes,
				ActionType.Unknown, null, DEFAULT_SEQUENCE, DEFAULT_TRANS_COUNT)
		{
		}

		/// <summary>
		/// Every segment built through here gets a new key from SequentialGuid and the current UTC
		/// time as its creation time.
		/// </summary>
		public MessageSegment(string userID, string agentID, RefData<SegmentType> segmentType, RefData<SegmentStatus> segmentStatus,
			Guid? objectKey, bool isOutbound, bool removeOnTransmit, int version, HashSet<Change> changes,
			RefData<ActionType> changeType, Guid? transactionID, int sequence, int transactionCount)
		{
			Load(SequentialGuid.NewSqlCompatibleGuid(), DateTime.UtcNow, agentID, segmentStatus, segmentType, userID, objectKey, isOutbound,
				 removeOnTransmit, version, changes, changeType, transactionID, sequence, transactionCount);
		}

		/// <summary>
		/// A segment without object or changes, e.g. a registration. One that asks for an
		/// acknowledgement is kept after it is transmitted.
		/// </summary>
		public MessageSegment(string userID, string agentID, RefData<SegmentType> segmentType, RefData<SegmentStatus> segmentStatus,
			Guid? transactionID, bool ackRequested, bool outbound, int transactionCount)
			: this(userID, agentID, segmentType, segmentStatus, null, outbound, !ackRequested, DEFAULT_SOURCE_VERSION, null,
				ActionType.Unknown, transactionID, DEFAULT_SEQUENCE, transactionCount)
		{
		}

		/// <summary>
		/// Takes the agent before the user, the reverse of the 13-parameter overload, and uses the
		/// given time instead of the current one; it still gets a new key.
		/// </summary>
		public MessageSegment(string agentID, string userID, RefData<SegmentType> segmentType, RefData<SegmentStatus> segmentStatus, 
			Guid? objectKey, bool isOutbound, bool removeOnTransmit, int version, HashSet<Change> changes,
			RefData<ActionType> changeType, Guid? transactionID, int sequence, int transactionCount, DateTime created)
		{
			Load(SequentialGuid.NewSqlCompatibleGuid(), created, agentID, segmentStatus, segmentType, userID, objectKey, isOutbound,
				 removeOnTransmit, version, changes, changeType, transactionID, sequence, transactionCount);
		}

		#endregion

		/// <summary>
		/// Assigns every field through its property and stores a null changes set as null. Both
		/// key-generating constructors end here, so a new field only needs adding in this one
		/// place.
		/// </summary>
		private void Load(Guid dbKey, DateTime created, string agentID, RefData<SegmentStatus> segmentStatus, RefData<SegmentType> segmentType,
			string userID, Guid? objectKey, bool isOutbound, bool removeOnTransmit, int verion, HashSet<Change> changes,
				   RefData<ActionType> changeType, Guid? transactionID, int sequence, int transactionCount)
		{
			DatabaseKey = dbKey;
			CreatedDateTime = created;
			AgentID = agentID;
			Type = segmentType;
			UserID = userID;
			ObjectKey = objectKey;
			ChangeAction = changeType;
			Status = segmentStatus;
			IsOutbound = isOutbound;
			RemoveOnTransmit = removeOnTransmit;
			Version = verion;
			Changes = changes;
			TransactionID = transactionID;
			TransactionCount = transactionCount;
			Sequence = sequence;
		}

		private void Load(Segment segment)
		{

			RefData<SegmentStatus> status = SegmentStatus.Parse(segment.SegmentStatusID);
			RefData<SegmentType> type = SegmentType.Parse(segment.SegmentTypeID);

			RefData<ActionType> actionType = ActionType.Unknown;
			int messageSequence = DEFAULT_SEQUENCE;
			int messageTransactionCount = DEFAULT_TRANS_COUNT;
			int version = DEFAULT_SOURCE_VERSION;

			if (segment.ActionTypeID.HasValue)
				actionType = ActionType.Parse(segment.ActionTypeID.Value);

			if (segment.Version.HasValue)
				version = segment.Version.Value;

			if (segment.Sequence.HasValue)
				messageSequence = segment.Sequence.Value;

			if (segment.TransactionCount.HasValue)
				messageTransactionCount = segment.TransactionCount.Value;


			HashSet<Change> changes = DeserializeChanges(segment.Data);
			this.Load(segment.SegmentID, segment.CreatedDateTime, segment.AgentID, status, type, segment.UserID, segment.ObjectKey,
				  segment.IsOutbound, segment.RemoveOnTransmit, version, changes, actionType,
				  segment.TransactionID, messageSequence, messageTransactionCount);
		}

		#region Query Segment Methods

		/// <summary>
		/// serverRespond is the direction: true for outbound segments, false for inbound ones.
		/// </summary>
		public static List<MessageSegment> GetSegments(bool? serverRespond, Guid? objectKey = null, List<RefData<SegmentType>> segmentTypes = null, List<RefData<SegmentStatus>> segStatus = null)
		{
			// serverRespond becomes the isOutbound filter, and null leaves direction unfiltered.
			// For example, GetSegments(null, key) returns every segment of the oldest change file
			// that has that object key.
			return GetSegments(null, null, objectKey, serverRespond, segmentTypes, segStatus, null, null);
		}

		/// <summary>
		/// isInbound false asks for outbound segments.
		/// </summary>
		public static List<MessageSegment> GetSegments(List<RefData<SegmentType>> types, List<RefData<SegmentStatus>> statuses, bool isInbound)
		{
			return GetSegments(null, null, null, !isInbound, types, statuses, null, null);
		}

		/// <summary>
		/// Same as the one above, for callers naming the lists segmentTypes and statusList.
		/// </summary>
		public static List<MessageSegment> GetSegments(List<RefData<SegmentStatus>> statusList, List<RefData<SegmentType>> segmentTypes, bool isInbound)
		{
			return GetSegments(null, null, null, !isInbound, segmentTypes, statusList, null, null);
		}

		public static List<MessageSegment> GetSegments(List<RefData<SegmentType>> segTypes)
		{
			// No direction, status or user filter. A list holding SegmentType.Register reads the
			// registration folder; any other list reads the change folder.
			return GetSegments(null, null, null, null, segTypes, null, null, null);
		}

		public static List<MessageSegment> GetSegments(List<string> userID, bool direction, List<RefData<SegmentStatus>> statusCodes)
		{
			// The user list is checked against the first line of the oldest change file only;
			// direction true keeps outbound segments.
			return GetSegments(null, userID, null, direction, null, statusCodes, null, null);
		}

		public static SegmentSourceFile GetSegmentsWithFileInfo(List<string> userID, bool direction, List<RefData<SegmentStatus>> statusCodes)
		{
			// Same query as the overload above, but it also returns the path of the file the
			// segments came from; the path is not assigned when no file was read.
			return GetSegmentsWithFileInfo(null, userID, null, direction, null, statusCodes, null, null);
		}


		public static List<MessageSegment> GetSegments(bool? direction, List<RefData<SegmentType>> segTypes, List<RefData<SegmentStatus>> statusCodes)
		{
			return GetSegments(null, null, null, direction, segTypes, statusCodes, null, null);
		}

		/// <summary>
		/// Query for Processed segments .. typically ones in which a UserID is not provided, this method provides for user id specification nontheless
		/// </summary>
		/// <param name="agentID"></param>
		/// <param name="userID"></param>
		/// <param name="objectKey"></param>
		/// <param name="direction"></param>
		/// <param name="segTypes"></param>
		/// <param name="statusCodes"></param>
		/// <returns></returns>
		public static List<MessageSegment> GetSegments(string agentID, List<string> userID, Guid? objectKey, bool? direction, List<RefData<SegmentType>> segTypes, List<RefData<SegmentStatus>> statusCodes)
		{
			return GetSegments(agentID, userID, objectKey, direction, segTypes, statusCodes, null, null);
		}

		/// <summary>
		/// Get's the segments of the oldest file pending for DCS work that match the object key, direction, types, statuses, actions and transaction given
		/// </summary>
		/// <param name="agentID"></param>
		/// <param name="userID"></param>
		/// <param name="objectKey"></param>
		/// <param name="isOutbound"></param>
		/// <param name="segTypes"></param>
		/// <param name="statusCodes"></param>
		/// <param name="actionTypes"></param>
		/// <param name="transactionID"></param>
		/// <returns></returns>
		public static List<MessageSegment> GetSegments(string agentID, List<string> userID, Guid? objectKey, bool? isOutbound, List<RefData<SegmentType>> segTypes, List<RefData<SegmentStatus>> statusCodes, List<RefData<ActionType>> actionTypes, Guid? transactionID)
		{
			// Drops the source path and returns only the filtered list.
			return GetSegmentsWithFileInfo(agentID, userID, objectKey, isOutbound, segTypes, statusCodes, actionTypes, transactionID).Segments;
		}

		/// <summary>
		/// Get's the segments of the oldest file pending for DCS work that match the object key, direction, types, statuses, actions and transaction given
		/// </summary>
		/// <param name="agentID"></param>
		/// <param name="userID"></param>
		/// <param name="objectKey"></param>
		/// <param name="isOutbound"></param>
		/// <param name="segTypes"></param>
		/// <param name="statusCodes"></param>
		/// <param name="actionTypes"></param>
		/// <param name="transactionID"></param>
		/// <returns></returns>
		private static SegmentSourceFile GetSegmentsWithFileInfo(string agentID, List<string> userID, Guid? objectKey, bool? isOutbound,
			List<RefData<SegmentType>> segTypes, List<RefData<SegmentStatus>> statusCodes, List<RefData<ActionType>> actionTypes, Guid? transactionID)
		{
			// Each call reads at most one file: the oldest one in the folder chosen below.
			SegmentSourceFile workingSet = new SegmentSourceFile();

			#region prepString data



			// The filters compare RefData by Name, so the lists are reduced to names once here
			// rather than for each segment.
			List<string> segTypesList = new List<string>();
			if (segTypes != null)
			{
				foreach (RefData<SegmentType> item in segTypes)
				{
					segTypesList.Add(item.Name);
				}
			}

			List<string> statusCodesList = new List<string>();
			if (statusCodes != null)
			{
				foreach (RefData<SegmentStatus> item in statusCodes)
				{
					statusCodesList.Add(item.Name);
				}
			}

			List<string> actionTypesList = new List<string>();
			if (actionTypes != null)
			{
				foreach (RefData<ActionType> item in actionTypes)
				{
					actionTypesList.Add(item.Name);
				}
			}

			#endregion

			//IF REGISTRATION, get from registrations .. 
			if (segTypes != null && segTypes.Contains(SegmentType.Register))
			{
				// The registration file is deleted as soon as it is read, before the filters below
				// run. Registrations those filters remove are therefore not returned and are no
				// longer on disk.
				GetRegistrations(workingSet);
			}

			else //Otherwise, you're a change, so process those 1 agent / time
			{
				// The user filter works on the whole file here, not in the RemoveAll below, and
				// the change file is left on disk.
				GetChangeFile(workingSet, userID);
			}

			// A null key, direction or transaction and a null or empty list leave that filter out.
			workingSet.Segments.RemoveAll(seg => (objectKey.HasValue && seg.ObjectKey != objectKey)
				|| (isOutbound.HasValue && seg.IsOutbound != isOutbound.Value)
				|| (segTypesList.Count > 0 && !segTypesList.Contains(seg.Type.Name))
				|| (statusCodesList.Count > 0 && !statusCodesList.Contains(seg.Status.Name))
				|| (actionTypesList.Count > 0 && !actionTypesList.Contains(seg.ChangeAction.Name))
				|| (transactionID.HasValue && seg.TransactionID != transactionID));

			// Example: with isOutbound true and statuses [New], a file of three segments where one
			// is inbound and another has a different status returns one segment.
			return workingSet;
		}

		private static void GetChangeFile(SegmentSourceFile workingSet, List<string> userIds)
		{
			// Only the oldest .pdcs file by creation time is considered; if it fails a check,
			// newer files are not tried on this call.
			FileInfo oldestFile = GetOldestFileName(BuildDirectory(DIR_OUTBOUND_CHANGES));
			if (oldestFile != null)
			{
				//Check Length first, if 0 .. can't send it .. it's probably being written to
				if (CheckIsFileSizeValid(oldestFile.FullName) && CheckFileForUser(oldestFile, userIds))
				{
					// Reached only when the file is non-empty and its first segment passes the
					// user check. All of its lines are then returned as one batch.
					workingSet.Segments.AddRange(GetSegmentsFromFile(oldestFile));
					workingSet.SourceFileFullPath = oldestFile.FullName;
				}
			}
		}

		private static void GetRegistrations(SegmentSourceFile workingSet)
		{
			// Registration files get no user check; the oldest one is read and deleted in a single
			// pass.
			FileInfo oldestFile = GetOldestFileName(BuildDirectory(DIR_REGISTRATIONS));
			if (oldestFile != null)
			{
				//Check Length first, if 0 .. can't send it .. it's probably being written to
				if (CheckIsFileSizeValid(oldestFile.FullName))
				{
					workingSet.Segments.AddRange(GetSegmentsFromFile(oldestFile));
					workingSet.SourceFileFullPath = oldestFile.FullName;
					// The delete happens even when GetSegmentsFromFile returned an empty list
					// because a line failed to deserialize. A failed delete is only logged, so the
					// same file is picked again on the next call.
					DeleteFromDatabase(workingSet.SourceFileFullPath);
				}
			}
		}

		/// <summary>
		/// If the file is existent but empty, remove it, and return false
		/// This is due to the fact that when the DiskQueueMediator creates the file, at that point, it is empty
		/// until the disk queue flushes .. so typically if empty, the file is not finished being written
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		private static bool CheckIsFileSizeValid(string fileName)
		{
			bool isValid = false;
			long fileSize = GetFileSize(fileName);
			// GetFileSize gives 0 for an empty file and -1 for a missing or unreadable one. Only 0
			// leads to deletion; -1 just returns false.
			if (fileSize == 0)
			{
				DeleteFromDatabase(fileName);
			}
			else if (fileSize > 0)
			{
				isValid = true;
			}

			return isValid;
		}

		private static FileInfo GetOldestFileName(string directory)
		{
			FileInfo foundFile = null;
			try
			{
				DirectoryInfo info = new DirectoryInfo(directory);

				if (info != null)
				{
					// Files are ranked by CreationTime, oldest first, so an empty folder yields
					// null.
					foundFile = info.GetFiles(String.Format(@"*.{0}", PREPROCESS_FILE_EXTENSION))
										.OrderBy(x => x.CreationTime)
										.FirstOrDefault();
				}
			}
			catch (System.Security.SecurityException se1)
			{
				LOG.Error(se1);
			}
			catch (DirectoryNotFoundException dnfe1)
			{
				LOG.Error(dnfe1);
			}

			// A missing folder or a security error is logged and gives null, which callers treat
			// as no work. Other exceptions from GetFiles reach the caller.
			return foundFile;
		}

		private static bool CheckFileForUser(FileInfo file, List<string> userIds)
		{
			bool fileValidForUser = false;
			if (file != null)
			{
				// A missing list means no user filter; an empty list makes every file fail the
				// user check.
				int iUserCount = userIds == null ? 0 : userIds.Count();
				try
				{
					// FileMode.Open without an access argument asks for read and write access. A
					// file that cannot be opened that way, for example one another process holds
					// without sharing, raises an IOException and fails the check.
					using (FileStream stream = new FileStream(file.FullName, FileMode.Open))
					{
						using (StreamReader reader = new StreamReader(stream))
						{
							// Only the first line is read, so that segment's UserID decides for
							// the whole file. Example: with userIds [u1], a file whose first
							// segment belongs to u1 passes even if later lines belong to u2.
							string segment = reader.ReadLine();

							if (!string.IsNullOrWhiteSpace(segment))
							{
								MessageSegment curSeg = Deserialize(segment);
								// A blank first line, or one that does not deserialize, leaves the
								// result false.
								if (curSeg != null && (userIds == null || iUserCount > 0))
								{
									if (userIds == null || userIds.Contains(curSeg.UserID))
									{
										fileValidForUser = true;
									}
								}
							}

							reader.Close();
						}
						stream.Close();
					}
				}
				catch (FileLoadException fleEx)
				{
					LOG.Warn(fleEx);
				}
				catch (IOException ioEx)
				{
					LOG.WarnFormat("MessageSegment::CheckFileForUser() - IO Exception accessing file '{0}'. {1}", file.FullName, ioEx);
				}
			}

			return fileValidForUser;
		}


		private static long GetFileSize(string fileName)
		{
			// -1 stands for a missing file or a failed lookup, distinct from 0 for an empty file.
			long fileSize = -1;
			try
			{
				if (System.IO.File.Exists(fileName))
				{
					FileInfo info = new System.IO.FileInfo(fileName);
					fileSize = info.Length;
				}
			}
			catch (System.Security.SecurityException sEx)
			{
				LOG.Warn(sEx);
			}
			catch (UnauthorizedAccessException uaEx)
			{
				LOG.Warn(uaEx);
			}
			catch (IOException iEx)
			{
				LOG.Warn(iEx);
			}
			return fileSize;
		}

		private static List<MessageSegment> GetSegmentsFromFile(FileInfo info)
		{
			List<MessageSegment> retSegments = new List<MessageSegment>();
			try
			{
				// Opened read-only, unlike the open in CheckFileForUser.
				using (FileStream stream = new FileStream(info.FullName, FileMode.Open, FileAccess.Read))
				{
					using (StreamReader reader = new StreamReader(stream))
					{
						// Reading stops at the first blank line or at end of file, so lines after
						// a blank one are never read.
						string journalSegment = reader.ReadLine();
						while (!String.IsNullOrWhiteSpace(journalSegment))
						{
							MessageSegment curSeg = Deserialize(journalSegment);
							if (curSeg != null)
							{
								retSegments.Add(curSeg);
								journalSegment = reader.ReadLine();
							}
							else
							{
								// One unreadable line empties the result, so a file yields all of
								// its segments or none. For example, three lines whose third is
								// malformed give an empty list.
								retSegments.Clear();
								break;
							}
						}
					}
				}
			}
			catch (UnauthorizedAccessException uaex1)
			{
				LOG.Warn(uaex1);
			}
			catch (IOException ioex1)
			{
				LOG.Warn(ioex1);
			}



			// An IO or access error is only logged, and any segments read before it are still
			// returned.
			return retSegments;
		}

		private static void MoveFile(SegmentSourceFile workingSet, string sourceDir, string destDir, string fileName)
		{
			string sourcePath = Path.Combine(sourceDir, fileName);
			string destPath = Path.Combine(BuildDirectory(destDir), fileName);
			File.Move(sourcePath, destPath);
			workingSet.SourceFileFullPath = destPath;
		}


		#endregion

		#region create segment methods
		/// <summary>
		/// Insert the new MessageSegment
		/// </summary>
		/// <param name="mesgSegments"></param>
		public static void SaveSegments(IEnumerable<MessageSegment> mesgSegments)
		{
			// All segments go through one context and are written by a single SaveChanges call at
			// the end.
			using (DataSyncContext dataSegContext = new DataSyncContext())
			{
				foreach (MessageSegment mesgSegment in mesgSegments)
				{
					// An existing row with the same DatabaseKey is updated in place; otherwise a
					// new row is added. Saving the same segment twice therefore updates the row
					// instead of adding a second one.
					Segment currentSegment =
					(from segments in dataSegContext.Segments
					 where segments.SegmentID == mesgSegment.DatabaseKey
					 select segments).FirstOrDefault();

					if (currentSegment == null)
					{
						currentSegment = new Segment();
						dataSegContext.Segments.Add(currentSegment);
					}

					currentSegment.SegmentID = mesgSegment.DatabaseKey;
					currentSegment.CreatedDateTime = mesgSegment.CreatedDateTime;
					currentSegment.AgentID = mesgSegment.AgentID;
					currentSegment.UserID = mesgSegment.UserID;
					currentSegment.ObjectKey = mesgSegment.ObjectKey;
					currentSegment.IsOutbound = mesgSegment.IsOutbound;
					currentSegment.CreatedDateTime = mesgSegment.CreatedDateTime;
					currentSegment.RemoveOnTransmit = mesgSegment.RemoveOnTransmit;
					// Data holds the XML built from the current changes, or an empty string when
					// there are none.
					currentSegment.Data = mesgSegment.Data;
					currentSegment.Version = mesgSegment.Version;
					// Status, Type and ChangeAction are dereferenced for their keys, so each must
					// be set before saving.
					currentSegment.SegmentStatusID = mesgSegment.Status.DatabaseKey;
					currentSegment.SegmentTypeID = mesgSegment.Type.DatabaseKey;
					currentSegment.ActionTypeID = mesgSegment.ChangeAction.DatabaseKey;
					currentSegment.DcsJobID = mesgSegment.DcsJobID;
					currentSegment.TransactionID = mesgSegment.TransactionID;
					currentSegment.Sequence = mesgSegment.Sequence;
					currentSegment.TransactionCount = mesgSegment.TransactionCount;

				}
				dataSegContext.SaveChanges();
			}
		}




		/// <summary>
		/// Save parameters to database.
		/// </summary>
		public static void SaveRegistration(MessageSegment registration)
		{
			// Lock the queue to prevent a race condition when two threads are calling Queue()
			// at the same time
			lock (_locker)
			{
				WriteRegistrationToFile(registration);
			}
		}

		public static string BuildDirectory(string type)
		{
			// Resolves to a fixed subfolder per type under the machine-wide common
			// application-data folder; the folder is not created here.
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Priravio", type);
		}

		private static string BuildRegistrationFilePath()
		{
			// A fresh random GUID names each file, so every registration gets its own one-line
			// file.
			string fileName = String.Format(@"{0}.{1}", Guid.NewGuid(), PREPROCESS_FILE_EXTENSION);
			return Path.Combine(BuildDirectory(DIR_REGISTRATIONS), fileName);
		}

		private static void WriteRegistrationToFile(MessageSegment segment)
		{
			//NOTE - it is critical that the caller is thread safe .. thisi requires lock
			using (StreamWriter writer = new StreamWriter(new FileStream(BuildRegistrationFilePath(), FileMode.CreateNew)))
			{
				// CreateNew throws if the name already exists. The Registrations folder must
				// already exist because nothing here creates it.
				writer.WriteLine(Serialize(segment));
				writer.Close();
			}
		}


		#endregion


		public static IEnumerable<Segment> Convert(IEnumerable<MessageSegment> msgSegments)
		{
			List<Segment> segments = new List<Segment>();

			foreach (MessageSegment mesgSegment in msgSegments)
			{
				// Builds detached Segment objects with the same field mapping as SaveSegments,
				// without touching the database.
				Segment currentSegment = new Segment();
				currentSegment.SegmentID = mesgSegment.DatabaseKey;
				currentSegment.CreatedDateTime = mesgSegment.CreatedDateTime;
				currentSegment.AgentID = mesgSegment.AgentID;
				currentSegment.UserID = mesgSegment.UserID;
				currentSegment.ObjectKey = mesgSegment.ObjectKey;
				currentSegment.IsOutbound = mesgSegment.IsOutbound;
				currentSegment.CreatedDateTime = mesgSegment.CreatedDateTime;
				currentSegment.RemoveOnTransmit = mesgSegment.RemoveOnTransmit;
				currentSegment.Data = mesgSegment.Data;
				currentSegment.Version = mesgSegment.Version;
				currentSegment.SegmentStatusID = mesgSegment.Status.DatabaseKey;
				currentSegment.SegmentTypeID = mesgSegment.Type.DatabaseKey;
				currentSegment.ActionTypeID = mesgSegment.ChangeAction.DatabaseKey;
				currentSegment.DcsJobID = mesgSegment.DcsJobID;
				currentSegment.TransactionID = mesgSegment.TransactionID;
				currentSegment.Sequence = mesgSegment.Sequence;
				currentSegment.TransactionCount = mesgSegment.TransactionCount;
				segments.Add(currentSegment);
			}
			return segments;
		}

		/// <summary>
		/// For the specified SegmentIds update the corresponding segments with the provided status.
		/// </summary>
		/// <param name="mesgSegments">List of segments to update</param>
		/// <param name="status">Status to apply to segments</param>
		public static void MarkStatus(IEnumerable<MessageSegment> mesgSegments, RefData<SegmentStatus> status)
		{
			using (DataSyncContext dataSegContext = new DataSyncContext())
			{

				foreach (MessageSegment mesgSegment in mesgSegments)
				{
					Segment currentSegment = (from seg in dataSegContext.Segments
												  where seg.SegmentID == mesgSegment.DatabaseKey
												  select seg).FirstOrDefault();
					// Segments with no matching row are skipped without error; the rest all change
					// in the one SaveChanges below.
					if (currentSegment != null)
						currentSegment.SegmentStatusID = status.DatabaseKey;
				}
				dataSegContext.SaveChanges();
			}
		}

		public static void DeleteFromDatabase(IEnumerable<MessageSegment> mesgSegments)
		{
			//NEVER work on the DB!!
		}

		public static bool DeleteFromDatabase(string file)
		{
			bool fileDeleted = false;
			try
			{

				// Deletes the file at the given path. File.Delete does not throw for a missing
				// file, so that case also returns true, while a missing folder raises an
				// IOException and gives false.
				File.Delete(file);
				fileDeleted = true;
			}
			catch (UnauthorizedAccessException uaex1)
			{
				LOG.Warn(uaex1);
			}
			catch (IOException ioex1)
			{
				LOG.Warn(ioex1);
			}

			return fileDeleted;
		}


		#region Static Helper Methods

		private static string SerializeChanges(HashSet<Change> changes)
		{
			// A null or empty set gives an empty string, which DeserializeChanges turns back into
			// an empty set rather than null.
			if (changes == null || changes.Count <= 0)
			{
				return String.Empty;
			}
			StringBuilder sb = new StringBuilder(128);
			sb.Append("<Changes>");
			foreach (Change change in changes)
			{
				// Each key becomes an element name as is, so keys must be valid XML names; only
				// the value is escaped. Element order follows the set's enumeration order.
				sb.Append(String.Format("<{0}>{1}</{0}>", change.Key, change.Value.EscapeXML()));
			}
			sb.Append("</Changes>");
			return sb.ToString();
		}

		public static HashSet<Change> DeserializeChanges(String xmlChanges)
		{
			HashSet<Change> changes = new HashSet<Change>();
			if (String.IsNullOrEmpty(xmlChanges)) return changes;

			XmlDocument doc = new XmlDocument();
			// Malformed XML throws from LoadXml and is not caught here.
			doc.LoadXml(xmlChanges);
			foreach (XmlNode node in doc.DocumentElement.ChildNodes)
			{
				// Each child of the root element becomes one change, named by the element and
				// holding its unescaped text.
				changes.Add(new Change(node.Name, node.InnerText.UnescapeXML()));
			}
			return changes;
		}

		public static String Serialize(MessageSegment seg)
		{
			MemoryStream stream = new MemoryStream();
			serializer.WriteObject(stream, seg);
			// The stream is rewound to the start before being read back as UTF-8 text. Queue files
			// keep one segment per line, so this text must contain no line break.
			stream.Position = 0;
			return new StreamReader(stream, Encoding.UTF8).ReadToEnd();
		}

		public static MessageSegment Deserialize(String data)
		{
			MessageSegment retVal = null;
			try
			{
				// A UTF-16 declaration is prepended and the text is encoded with Encoding.Unicode,
				// so the declared and actual encodings agree. The data must therefore not carry
				// its own XML declaration.
				String seg = @"<?xml version=""1.0"" encoding=""UTF-16""?>" + data;
				using (var ms = new MemoryStream(Encoding.Unicode.GetBytes(seg)))
				{
					retVal = (MessageSegment)serializer.ReadObject(ms);
				}
			}
			catch (InvalidOperationException ioe)
			{
				LOG.Error("Error deserializing PDCS segment", ioe);
			}
			catch (SerializationException se)
			{
				LOG.Error("Error deserializing PDCS", se);
			}
			// Invalid-operation and serialization failures are logged and give null, which
			// GetSegmentsFromFile and CheckFileForUser treat as an unreadable line. Other
			// exceptions reach the caller.
			return retVal;
		}
		#endregion

		// Only supporting these DB actions for now until we need others
		public void Save()
		{
			// Saves this one segment through the same upsert path as SaveSegments.
			MessageSegment.SaveSegments(new List<MessageSegment>() {this});
		}
		public void Remove()
		{
		}
	}
}
