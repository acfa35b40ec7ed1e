/*
 * Exposes a Google Cloud Storage bucket as an out-of-process COM CAO provider controller.
 * Connecting validates the SecretKey and Bucket options, copies them into the static
 * AccessStorage, creates the storage client and builds a root StorageFolder keyed by the path
 * separator. Disconnecting, or a failed connect, destroys that client. The DOWNLOAD and UPLOAD
 * commands and get_FileNames all work through CloudRoot, so they need a successful connect first.
 * Two static maps, filled by the first controller constructed and shared by all later ones, hold
 * the system and user variable names, keyed by the case-insensitive SystemVariableInfo and
 * UserVariableInfo.
 */
using System;
using System.Runtime.InteropServices;
using ORiN2.CAO.Provider.Utility;
using ORiN2.ManagedCaoProvBase;
using System.Resources;
using System.IO;
using System.Collections.Generic;
using CaoProvGoogleCloudStorage;
using CaoProvGoogleCloudStorage.CloudStorage;
using System.Linq;
using Google.Apis.Storage.v1.Data;

namespace GoogleCloudStorage
{
    [ComVisible(false)]
    public class SystemVariableInfo : IComparable<SystemVariableInfo>
    {
        private string _name;
        private ParentObjectType _parentObject;
        public SystemVariableInfo(ParentObjectType parent, string name)
        {
            this._parentObject = parent;
            this._name = name;
        }

        public ParentObjectType ParentObject
        {
            get { return this._parentObject; }
        }

        public string Name
        {
            get { return this._name; }
        }

        public override bool Equals(object obj)
        {
            if (obj as SystemVariableInfo == null) return false;
            SystemVariableInfo svi = obj as SystemVariableInfo;
            return this.ParentObject == svi.ParentObject && this.Name.ToUpper() == svi.Name.ToUpper();
        }

        public override int GetHashCode()
        {
            // The hash is built from the same upper-cased name that Equals compares, so equal keys
            // always hash alike.
            return string.Format("{0}\t{1}", this.ParentObject, this.Name.ToUpper()).GetHashCode();
        }

        public int CompareTo(SystemVariableInfo other)
        {
            // Orders by parent type first, and compares the upper-cased names only when the types
            // match.
            int result = this.ParentObject.CompareTo(other.ParentObject);
            if (result == 0)
            {
                result = this.Name.ToUpper().CompareTo(other.Name.ToUpper());
            }
            return result;
        }

    }

    /// <summary>
    /// Key for userVariableMap, with the same case-insensitive equality, hashing and ordering rules
    /// as SystemVariableInfo.
    /// </summary>
    [ComVisible(false)]
    public class UserVariableInfo : IComparable<UserVariableInfo>
    {
        private string _name;
        private ParentObjectType _parentObject;
        public UserVariableInfo(ParentObjectType parent, string name)
        {
            this._parentObject = parent;
            this._name = name;
        }

        public ParentObjectType ParentObject
        {
            get { return this._parentObject; }
        }

        public string Name
        {
            get { return this._name; }
        }

        public override bool Equals(object obj)
        {
            if (obj as UserVariableInfo == null) return false;
            UserVariableInfo uvi = obj as UserVariableInfo;
            return this.ParentObject == uvi.ParentObject && this.Name.ToUpper() == uvi.Name.ToUpper();
        }

        public override int GetHashCode()
        {
            return string.Format("{0}\t{1}", this.ParentObject, this.Name.ToUpper()).GetHashCode();
        }

        public int CompareTo(UserVariableInfo other)
        {
            int result = this.ParentObject.CompareTo(other.ParentObject);
            if (result == 0)
            {
                result = this.Name.ToUpper().CompareTo(other.Name.ToUpper());
            }
            return result;
        }
    }

    [Serializable]
    [ComVisible(true)]
    [ProgId("CaoProv.Google.CloudStorage")]
    [ComSourceInterfaces(typeof(CAOPROVLib._ICaoProvControllerEvents))]
    [Guid("3a260ed1-382e-47cc-b910-cd9d7d8e69a2")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CaoManagedProvController : CaoManagedProvOutprocessControllerBase
    {
        #region システム変数セット関連
        /// <summary>
        /// Each map stores every key as its own value, so it works as a case-insensitive set. Both
        /// maps are static and shared by all controller instances.
        /// </summary>
        public static Dictionary<SystemVariableInfo, SystemVariableInfo> systemVariableMap;
        public static Dictionary<UserVariableInfo, UserVariableInfo> userVariableMap;
        #endregion

        public CaoManagedProvController()
        {
            // Only the first controller built in the process creates and fills each map; later
            // instances reuse the existing one.
            if (CaoManagedProvController.systemVariableMap == null)
            {
                CaoManagedProvController.systemVariableMap = new Dictionary<SystemVariableInfo, SystemVariableInfo>();
                InitializeSystemVariableMap();
            }
            if (CaoManagedProvController.userVariableMap == null)
            {
                CaoManagedProvController.userVariableMap = new Dictionary<UserVariableInfo, UserVariableInfo>();
                InitializeUserVariableMap();
            }
        }

        private void AddSystemVariable(ParentObjectType type, string name)
        {
            SystemVariableInfo svi = new SystemVariableInfo(type, name);
            // Uses indexer assignment rather than Add, so a name listed twice overwrites the
            // earlier entry instead of throwing.
            CaoManagedProvController.systemVariableMap[svi] = svi;
        }
        private void InitializeSystemVariableMap()
        {
            try
            {
                ParentObjectType type = ParentObjectType.Controller;

                string[] names = new string[]{
					"@CLOUDSTORAGESDK_VERSION"			,
                };

                foreach (string name in names)
                {
                    AddSystemVariable(type, name);
                }
            }
            catch (Exception ex)
            {
                // Any failure while filling the map surfaces as an ArgumentException that carries
                // only the original message.
                throw new ArgumentException(ex.Message);
            }
        }

        private void AddUserVariable(ParentObjectType type, string name)
        {
            UserVariableInfo uvi = new UserVariableInfo(type, name);
            CaoManagedProvController.userVariableMap[uvi] = uvi;
        }
        private void InitializeUserVariableMap()
        {
            ParentObjectType type = ParentObjectType.Controller;

            // The user map holds one Controller-level entry whose name is the literal "*".
            string[] names = new string[]{
				"*"							,
            };

            foreach (string name in names)
            {
                AddUserVariable(type, name);
            }
        }

        #region COMLocalServer32対応
        /// <summary>
        /// Runs during COM registration of the assembly; the ProgID passed here matches the class's
        /// ProgId attribute.
        /// </summary>
        [ComRegisterFunction()]
        internal static void RegisterFunction(Type type)
        {
            //外部プロセスで動作する場合、COMLocalServer32に登録
            RegasmRegisterLocalServer(type, "CaoProv.Google.CloudStorage", "Google CloudStorage CAO Provider");
        }
        [ComUnregisterFunction()]
        internal static void UnregisterFunction(Type type)
        {
            // Runs during COM unregistration and removes the local-server entry that
            // RegisterFunction added.
            RegasmUnregisterLocalServer(type);
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// Root of the folder tree that every command and file listing goes through; FinalConnect
        /// sets it.
        /// </summary>
        internal StorageFolder CloudRoot { get; set; }
        #endregion
        #region 初期化/終了時処理
        protected override void FinalConnect(string bstrName, string bstrOption)
        {
            try
            {
                // The options are validated and copied into AccessStorage before the client is
                // created, so a missing option aborts the connect here.
                this.CheckSetAddControlOption(bstrOption);

                // Blocks until the asynchronous creation finishes; a failure surfaces wrapped in
                // an AggregateException and lands in the catch below.
                CloudStorage.AccessStorage.CreateCloudStorage().Wait();

                // The root has no parent and no cloud object, so StorageBase makes it its own
                // parent and reports its FullName as the separator.
                this.CloudRoot = new StorageFolder(parent: null, storageObject: null, objectKey: UnixPath.PathSeparatorChar.ToString());
            }
            catch (Exception ex)
            {
                // Destroy is called before rethrowing, so a half-finished connect is undone the
                // same way as a disconnect.
                CloudStorage.AccessStorage.Destroy();
                throw ex;
            }
        }

        /// <summary>
        /// Both keys are required. Each is checked before either is assigned, so a missing Bucket
        /// leaves the SecretKey already held in AccessStorage untouched.
        /// </summary>
        private void CheckSetAddControlOption(string bstrOption)
        {
            OptionStringParser opt = new OptionStringParser(bstrOption);

            // SecretKey の確認と取得
            if (string.IsNullOrEmpty(opt["SecretKey"])) throw new ArgumentException(string.Format("This Parameter is required. Parameter Name={0}", "SecretKey"));

            // Bucket の確認と取得
            if (string.IsNullOrEmpty(opt["Bucket"])) throw new ArgumentException(string.Format("This Parameter is required. Parameter Name={0}", "Bucket"));

            CloudStorage.AccessStorage.SecretKey = opt["SecretKey"];
            CloudStorage.AccessStorage.Bucket = opt["Bucket"];
        }

        protected override void FinalDisconnect()
        {
            // Releases the static storage client that FinalConnect set up.
            CloudStorage.AccessStorage.Destroy();
        }

        protected override void DisposeManagedObjects()
        {
        }

        protected override void DisposeUnmanagedObjects()
        {
        }
        #endregion

        #region Public Property
        public override int Attribute
        {
            get { return 0; }
        }

        /// <summary>
        /// Dispatches on the upper-cased command name, so "download" and "Download" both work. rtn
        /// is never assigned, so every successful command returns null. The finally block logs the
        /// command and a readable dump of data whether the command succeeded or threw.
        /// </summary>
        protected override object FinalExecute(string command, object data)
        {
            object rtn = null;
            try
            {
                command = command.ToUpper();
                switch (command)
                {
                    case "DOWNLOAD":
                        this.Download(data);
                        break;
                    case "UPLOAD":
                        this.Upload(data);
                        break;
                    default:
                        // An unknown name throws here; the catch logs it and rethrows it like any
                        // other failure.
                        throw new ArgumentException(string.Format("{0} command is not supported", command));
                }
            }
            catch (Exception ex)
            {
                TraceEx.TraceError(ex.ToString());
                throw;
            }
            finally
            {
                TraceEx.TraceInformation("{0} command was executed.", "CaoManagedProvController.FinalExecute::" + command);
                string strData = "";
                // Each array element is written as "[index]=[value] : TypeName", joined by commas.
                // For example, {"a", true} becomes "[0]=[a] : String,[1]=[True] : Boolean", and a
                // null element shows as "null" with an empty type.
                if (data is object[])
                {
                    strData = string.Join(",",((object[])data).Select( (obj, idx) => string.Format("[{0}]=[{1}] : {2}", idx, obj != null ? obj.ToString() : "null" , obj != null ? obj.GetType().Name : "")).ToArray() );
				}
                else
                {
                    strData = data != null ? data.ToString() : "null";
                }
                TraceEx.TraceInformation("Comand Parameter = [{0}]", "data=" + strData);
            }
            return rtn;
        }

        /// <summary>
        /// DOWNLOAD data is {cloudPath, localPath} or {cloudPath, localPath, overwrite}, with the
        /// cloud path first. The path is resolved from CloudRoot, and an unknown path raises
        /// DirectoryNotFoundException before the download is attempted.
        /// </summary>
        internal void Download(object data)
        {
            bool overwrite = false;
            string localPath, cloudPath;
            this.CheckGetDownloadParam(data, out localPath, out cloudPath, out overwrite);

            CaoProvGoogleCloudStorage.CloudStorage.IStorage file = this.CloudRoot.GetObject(cloudPath);
            if (file == null)
            {
                throw new DirectoryNotFoundException("No such file or directory.");
            }
            file.Download(localPath, overwrite);
        }

        private bool CheckGetDownloadParam(object data, out string localPath, out string cloudPath, out bool overwrite)
        {
            // Anything other than two or three elements is rejected before any element is read.
            object[] arguments = Common.ConvertObjectToT<object[]>(data);
            if ((arguments.Length != 2) && (arguments.Length != 3))
            {
                throw new System.IndexOutOfRangeException("Wrong number of arguments.");
            }
            string path = Common.ConvertObjectToT<string>(arguments[0]);
            cloudPath = UnixPath.ArrangeCloudPath(path);
            if (String.IsNullOrEmpty(cloudPath))
            {
                throw new System.ArgumentException(string.Format("This Parameter is required. Parameter Name={0}", "First argument."));
            }
            localPath = Common.ConvertObjectToT<string>(arguments[1]);
            if (String.IsNullOrEmpty(localPath))
            {
                throw new System.ArgumentException(string.Format("This Parameter is required. Parameter Name={0}", "Second argument."));
            }
            // The local path is rejected if it contains characters that WindowsPath reports as
            // invalid.
            if (WindowsPath.ContainInvalidChar(localPath))
            {
                throw new System.IO.IOException("Invalid file path is specified.");
            }
            overwrite = false;
            if (arguments.Length == 3)
            {
                // The optional third element must be a real bool; a string such as "true" is
                // rejected rather than parsed.
                if (!(arguments[2] is bool))
                {
                    throw new System.ArgumentException(string.Format("This Parameter is required. Parameter Name={0}", "Third argument."));
                }
                overwrite = (bool)arguments[2];
            }

            // Always returns true; failures are reported only through exceptions.
            return true;
        }

        /// <summary>
        /// UPLOAD data is {localPath, cloudPath} or {localPath, cloudPath, overwrite}, the reverse
        /// order of DOWNLOAD.
        /// </summary>
        internal void Upload(object data)
        {
            bool overwrite = false;
            string localPath, cloudPath;
            this.CheckGetUploadParam(data, out localPath, out cloudPath, out overwrite);

            this.Upload(localPath, cloudPath, overwrite);
        }

        /// <summary>
        /// When the local path is a file and the cloud path is a folder string, a file name is
        /// added to the folder so the upload lands inside it. That name is fileName when it is
        /// given and not blank, and otherwise the local file's own name. For example, C:\data\a.txt
        /// sent to folder "logs/" targets the folder combined with "a.txt". In every other case
        /// cloudPath is passed through unchanged.
        /// </summary>
        private void Upload(string localPath, string cloudPath, bool overwrite, string fileName="")
        {
			try
			{
				// File.GetAttributes throws if the local path does not exist; the catch below logs
				// that and rethrows it.
				if (System.IO.InternalFileAttributes.IsFile(File.GetAttributes(localPath)) && UnixPath.IsFolderString(cloudPath))
				{
                    if(!string.IsNullOrWhiteSpace(fileName) )
                    {
                        cloudPath = UnixPath.Combine(cloudPath, fileName);
                    }
                    else
                    {
					    FileInfo fileInfo = new FileInfo(localPath);
                        cloudPath = UnixPath.Combine(cloudPath, fileInfo.Name);
                    }
				}

                this.CloudRoot.Upload(localPath, cloudPath, overwrite);
			}
			catch (Exception ex)
			{
				TraceEx.TraceError(ex.ToString());
				throw;	//	エラー情報の再取得を実行する為Throw
			}
		}

        private bool CheckGetUploadParam(object data, out string localPath, out string cloudPath, out bool overwrite)
        {
            object[] arguments = Common.ConvertObjectToT<object[]>(data);
            if ((arguments.Length != 2) && (arguments.Length != 3))
            {
                throw new System.IndexOutOfRangeException("Wrong number of arguments.");
            }
            string path = Common.ConvertObjectToT<string>(arguments[0]);
            if (String.IsNullOrEmpty(path))
            {
                throw new System.ArgumentException(string.Format("This Parameter is required. Parameter Name={0}", "First argument."));
            }
            // The first element is converted to a Windows path and must name an existing file or
            // directory, so a missing source is reported before any cloud call.
            localPath = UnixPath.ToWindowsPath(path);
            if ((!File.Exists(localPath)) && (!Directory.Exists(localPath)))
            {
                throw new System.IO.DirectoryNotFoundException("No such file or directory.");
            }
            path = Common.ConvertObjectToT<string>(arguments[1]);
            if (String.IsNullOrEmpty(path))
            {
                throw new System.ArgumentException(string.Format("This Parameter is required. Parameter Name={0}", "Second argument."));
            }
            // The cloud path must still be non-empty after ArrangeCloudPath and must pass
            // UnixPath's invalid-character check. Both failures give the same message.
            cloudPath = UnixPath.ArrangeCloudPath(path);
			if (String.IsNullOrEmpty(cloudPath))
			{
				throw new System.ArgumentException(string.Format("Invalid file path is specified."));
			}
			if (UnixPath.ContainInvalidChar(cloudPath))
			{
				throw new System.ArgumentException(string.Format("Invalid file path is specified."));
			}
			overwrite = false;
            if (arguments.Length == 3)
            {
                if (!(arguments[2] is bool))
                {
                    throw new System.ArgumentException(string.Format("This Parameter is required. Parameter Name={0}", "Third argument."));
                }
                overwrite = (bool)arguments[2];
            }

            return true;
        }

        /// <summary>
        /// For callers that already hold the target cloud path and overwrite flag. value is either
        /// a local path string or a string array {localPath, fileName}; any further elements are
        /// ignored. Any other type throws an ArgumentException with no message. Here cloudPath is
        /// only checked for emptiness; it is not run through ArrangeCloudPath.
        /// </summary>
        internal void Upload(bool bOverwrt, string cloudPath, object value)
        {
			string localPath = "";
			string fileName = "";

            if (value is string)
            {
                localPath = value as string;
            }
            else if (value is string[])
            {
					string[] args = value as string[];
				if (args.Count() > 0 )
				{
					localPath = args[0];
				}
				if(args.Count() > 1)
				{
					fileName = args[1];
				}
			}
            else
            {
                throw new ArgumentException();
            }

            // An empty array, or a null or empty first element, leaves localPath empty and fails
            // here.
            if (string.IsNullOrEmpty(localPath))
            {
                throw new System.ArgumentException(string.Format("This Parameter is required. Parameter Name={0}", "First argument."));
            }
            if (string.IsNullOrEmpty(cloudPath))
            {
                throw new System.ArgumentException(string.Format("This Parameter is required. Parameter Name={0}", "Second argument."));
            }
            
            this.Upload(localPath, cloudPath, bOverwrt, fileName);
        }

        public override string Help
        {
            get { return ""; }
        }

        public override object get_CommandNames(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override object get_ExtensionNames(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Returns object paths under CloudRoot as an array. The Filter option defaults to "*". A
        /// non-empty AllDirectorys option takes precedence and returns GetAllObjectPath's result
        /// directly, without applying the filter. Otherwise only the top level is searched, the
        /// paths are made absolute, duplicates are removed and the array is sorted. The finally
        /// block logs the call even on the early return or an error.
        /// </summary>
        public override object get_FileNames(string bstrOption)
        {
            try
            {
                OptionStringParser oOpt = new OptionStringParser(bstrOption);
                string fileFilter = "*";
                if (oOpt.ContainsKey("Filter"))
                {
                    fileFilter = oOpt["Filter"];
					if (fileFilter != "*" && !string.IsNullOrEmpty(fileFilter))
					{
						fileFilter = System.IO.Path.IsPathRooted(fileFilter) ? fileFilter.Substring(1) : fileFilter;
					}
				}
				if (oOpt.ContainsKey("AllDirectorys") && !string.IsNullOrEmpty(oOpt["AllDirectorys"]))
					return this.CloudRoot.GetAllObjectPath(oOpt["AllDirectorys"]);

				String[] FileList = this.CloudRoot.EnumerateSearchObjects(fileFilter, SearchOption.TopDirectoryOnly)
					.Select(sFile => UnixPath.GetAbsolutePath("", sFile.FullName))
					.Distinct()
					.ToArray();
				// Array.Sort here uses the default culture-sensitive string comparison.
				Array.Sort(FileList);

				return FileList;
			}
			catch (Exception ex)
			{
				TraceEx.TraceError(ex.ToString());
				throw;	//	エラー情報の再取得を実行する為Throw
			}
            finally
            {
                TraceEx.TraceInformation("{0} command was executed.", "CaoManagedProvController.get_FileNames");
                TraceEx.TraceInformation("Comand Parameter = [{0}]", string.Format("bstrOption={0}", bstrOption ?? "null"));
            }
        }

        public override object get_RobotNames(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override object get_TaskNames(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override object get_VariableNames(string bstrOption)
        {
            List<string> result = new List<string>();
            foreach (SystemVariableInfo svi in CaoManagedProvController.systemVariableMap.Keys)
            {
                if (svi.ParentObject == ParentObjectType.Controller)
                {
                    result.Add(svi.Name);
                }
            }
            return result.ToArray();
        }
        #endregion

        #region Protected Method
        /// <summary>
        /// The name and option are ignored, and a new command object is returned on every call.
        /// </summary>
        protected override CaoManagedProvCommandBase CreateCommand(string name, string option)
        {
            return new CaoManagedProvCommand();
        }

        protected override CaoManagedProvExtensionBase CreateExtension(string name, string option)
        {
            return new CaoManagedProvExtension();
        }

        /// <summary>
        /// Like the other factories it returns a new object whatever the name. It also logs any
        /// constructor failure before rethrowing, and traces the option afterwards.
        /// </summary>
        protected override CaoManagedProvFileBase CreateFile(string name, string option)
        {
            try
            {
                return new CaoManagedProvFile();
            }
            catch (Exception ex)
            {
			    TraceEx.TraceError(ex.ToString());
                throw;	//	エラー情報の再取得を実行する為Throw
            }
			finally
			{
				TraceEx.TraceInformation("{0} command was executed.", "CaoManagedProvController.CreateFile");
				TraceEx.TraceInformation("Comand Parameter = [{0}]", string.Format("option={0}", option ?? "null"));
			}
        }

        protected override CaoManagedProvRobotBase CreateRobot(string name, string option)
        {
            return new CaoManagedProvRobot();
        }

        protected override CaoManagedProvTaskBase CreateTask(string name, string option)
        {
            return new CaoManagedProvTask();
        }

        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }
        #endregion

    }
}
