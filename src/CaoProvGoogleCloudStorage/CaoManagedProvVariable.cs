/*
 * A variable object of the CAO provider whose name decides its behaviour. Names starting with "@"
 * are system variables checked against the controller's static systemVariableMap, and other names
 * are user variables checked against userVariableMap. FinalInitialize parses the "Overwrite" and
 * "Path" options, normalises the path and validates the name. Reading Value is supported only for
 * two system variables under a controller. Writing Value is supported only for a user variable
 * under a controller with a CloudRoot, and it forwards the value to the controller's Upload with
 * the stored flag and path. Every other combination throws NotImplementedException.
 */
using System;
using System.Runtime.InteropServices;
using ORiN2.CAO.Provider.Utility;
using ORiN2.ManagedCaoProvBase;
using ORiN2.CAO.Provider;
using CaoProvGoogleCloudStorage;
using CaoProvGoogleCloudStorage.CloudStorage;
using System.IO;

namespace GoogleCloudStorage
{
    /// <summary>
    /// Binds one named variable to its parent object and the options given when it was created.
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    public class CaoManagedProvVariable : CaoManagedProvVariableBase
    {
        /// <summary>
        /// Destination folder taken from the "Path" option; after FinalInitialize it always ends
        /// with the separator and is the separator alone when no path was given.
        /// </summary>
        private string _optionStoragePath = "";
        /// <summary>
        /// Set by a direct cast of the parent in FinalInitialize, so a parent of any other type
        /// throws InvalidCastException there.
        /// </summary>
        private CaoManagedProvController _clsProvCtrl;
        /// <summary>
        /// False unless the "Overwrite" option parses as true; it is passed to every upload this
        /// variable performs.
        /// </summary>
        private bool _optionOverwrite = false;

        #region implemennted abstract method
        /// <summary>
        /// Options are parsed and the path is normalised before the name is checked. An "Overwrite"
        /// value that bool.TryParse rejects, such as "yes", throws ArgumentException, while "true"
        /// or "False" in any letter case is accepted.
        /// </summary>
        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            string strOverwrite = "";
            _clsProvCtrl = (CaoManagedProvController)parent; // controller

            //  Option setting 
            if (!string.IsNullOrWhiteSpace(bstrOption))
            {
                OptionStringParser option = new OptionStringParser(bstrOption);
                strOverwrite = option["Overwrite"];

                _optionStoragePath = option["Path"];
            }

            if (!string.IsNullOrWhiteSpace(strOverwrite))
            {
                if (!bool.TryParse(strOverwrite, out _optionOverwrite))
                {
                    throw new ArgumentException();
                }
            }

            // Runs even when no option string was given, so _optionStoragePath becomes the
            // separator alone instead of staying empty.
            _optionStoragePath = CheckDestnationPath(_optionStoragePath);

            //-----------------------------------------------------
            // Check variable name
            //-----------------------------------------------------
            if (this.Name.StartsWith("@"))
            {
                // Unknown system variable names are rejected at creation rather than on first
                // access.
                SystemVariableInfo info = new SystemVariableInfo(GetObjectType(), this.Name);
                if (!CaoManagedProvController.systemVariableMap.ContainsKey(info))
                {
                    throw new NotImplementedException();
                }
                return;
            }
            // A non-system name that is not registered is still accepted whenever bstrName is not
            // blank; only a blank bstrName leads to NotImplementedException.
            UserVariableInfo infoUser = new UserVariableInfo(GetObjectType(), this.Name);
            if (!CaoManagedProvController.userVariableMap.ContainsKey(infoUser))
            {
                if (!string.IsNullOrEmpty(bstrName) && !string.IsNullOrWhiteSpace(bstrName))
                {
                    return;
                }
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Validation runs only on a non-empty path: characters must pass UnixPath.IsValidPathChar,
        /// and two separators in a row are rejected. A blank result becomes the separator alone,
        /// and a missing trailing separator is added, so "data" becomes "data" followed by the
        /// separator.
        /// </summary>
        private string CheckDestnationPath(string strPath)
        {
            if (!string.IsNullOrEmpty(strPath))
            {
                if (!UnixPath.IsValidPathChar(strPath))
                {
                    throw new ArgumentException("Invalid file path is specified.");
                }

                if (-1 != strPath.IndexOf(UnixPath.PathSeparatorChar.ToString() + UnixPath.PathSeparatorChar.ToString()))
                {
                    throw new ArgumentException("Invalid file path is specified.");
                }
            }

            if (string.IsNullOrWhiteSpace(strPath))
            {
                return UnixPath.PathSeparatorChar.ToString();
            }

            if (!strPath.EndsWith(UnixPath.PathSeparatorChar.ToString()))
            {
                return strPath + UnixPath.PathSeparatorChar.ToString();
            }

            return strPath;
        }

        /// <summary>
        /// The variable owns no disposable resources, so there is nothing to release here or in the
        /// unmanaged counterpart.
        /// </summary>
        protected override void DisposeManagedObjects()
        {
            //no op
        }
        protected override void DisposeUnmanagedObjects()
        {
            //no op
        }

        /// <summary>
        /// Always reports no attributes.
        /// </summary>
        public override int Attribute
        {
            get
            {
                return 0;
            }
        }

        public override string Help
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Reading the timestamp is not supported and always throws.
        /// </summary>
        public override int Microsecond
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The "@" prefix chooses the system or user path in both directions; a read result is
        /// passed through ManagedCaoProvUtility.ConvertDecimalToCy before it is returned.
        /// </summary>
        public override object Value
        {
            get
            {
                object value = null;
                if (this.Name.StartsWith("@"))
                {
                    value = GetSystemVariableValue();
                }
                else
                {
                    value = GetUserVariableValue();
                }
                return ManagedCaoProvUtility.ConvertDecimalToCy(value);
            }
            set
            {
                if (this.Name.StartsWith("@"))
                {
                    PutSystemVariableValue(value);
                }
                else
                {
                    PutUserVariableValue(value);
                }
        
            }
        }

        /// <summary>
        /// Maps the runtime type of Parent to a ParentObjectType by checking the types in a fixed
        /// order; any other parent type throws InvalidOperationException.
        /// </summary>
        private ParentObjectType GetObjectType()
        {
            if (this.Parent is CaoManagedProvController)
            {
                return ParentObjectType.Controller;
            }
            if (this.Parent is CaoManagedProvTask)
            {
                return ParentObjectType.Task;
            }
            if (this.Parent is CaoManagedProvRobot)
            {
                return ParentObjectType.Robot;
            }
            if (this.Parent is CaoManagedProvExtension)
            {
                return ParentObjectType.Extension;
            }
            if (this.Parent is CaoManagedProvFile)
            {
                return ParentObjectType.File;
            }
            throw new InvalidOperationException();
        }
        /// <summary>
        /// Rebuilds the lookup key from the parent type and name and checks it again on each
        /// access, throwing NotImplementedException when it is not registered.
        /// </summary>
        private SystemVariableInfo GetSystemVariableInfo()
        {
            SystemVariableInfo info = new SystemVariableInfo(GetObjectType(), this.Name);
            if (!CaoManagedProvController.systemVariableMap.ContainsKey(info))
            {
                throw new NotImplementedException();
            }
            return info;
        }
        /// <summary>
        /// Falls back to a "*" entry registered for the same parent type, so one wildcard entry
        /// admits every user variable name; the info returned in that case carries the name "*".
        /// </summary>
        private UserVariableInfo GetUserVariableInfo()
        {
            UserVariableInfo info = new UserVariableInfo(GetObjectType(), this.Name);
            if (!CaoManagedProvController.userVariableMap.ContainsKey(info))
            {
                info = new UserVariableInfo(GetObjectType(), "*");
                if (!CaoManagedProvController.userVariableMap.ContainsKey(info))
                {
                    throw new NotImplementedException();
                }
            }
            return info;
        }

        /// <summary>
        /// Reports the assembly version of the loaded Google.Cloud.Storage.V1 library, which is not
        /// necessarily its file or package version.
        /// </summary>
        public static string GoogleSDKVersion
        {
            get
            {
                System.Reflection.AssemblyName googleCloudSdkAssemblyName = typeof(Google.Cloud.Storage.V1.StorageClient).Assembly.GetName();
                return googleCloudSdkAssemblyName.Version.ToString();
            }
        }

        private object GetSystemVariableValue()
        {
            SystemVariableInfo info = GetSystemVariableInfo();
            // Upper-casing makes the name match case-insensitively, so "@CloudStorageSdk_Version"
            // selects the same case as "@CLOUDSTORAGESDK_VERSION".
            string value = info.Name.ToUpper();
            bool isThrow = false;
            object returnValue = null;
            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    {
                        switch (value)
                        {
                            case "@CLOUDSTORAGESDK_VERSION":
                                returnValue = GoogleSDKVersion;
                                break;
                            case "@SECURITY_PROTOCOLTYPE":
                                // Returns the enum's text form; a combination of protocols appears
                                // as a comma-separated list such as "Tls11, Tls12".
                                returnValue = System.Net.ServicePointManager.SecurityProtocol.ToString();
                                break;
                            default:
                                isThrow = true;
                                break;
                        }
                    }
                    break;
                case ParentObjectType.Extension:
                    {
                        isThrow = true;
                    }
                    break;
                case ParentObjectType.File:
                    {
                        isThrow = true;
                    }
                    break;
                case ParentObjectType.Robot:
                    {
                        isThrow = true;
                    }
                    break;
                case ParentObjectType.Task:
                    {
                        isThrow = true;
                    }
                    break;
                default:
                    {
                        isThrow = true;
                    }
                    break;
            }
            if (isThrow)
            {
                throw new NotImplementedException();
            }
            return returnValue;
        }
        /// <summary>
        /// Reading a user variable throws NotImplementedException for every parent type.
        /// </summary>
        private object GetUserVariableValue()
        {
            UserVariableInfo info = GetUserVariableInfo();
            bool isThrow = false;
            object returnValue = null;
            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    {
                        isThrow = true;
                    }
                    break;
                case ParentObjectType.Extension:
                    {
                        isThrow = true;
                    }
                    break;
                case ParentObjectType.File:
                    {
                        isThrow = true;
                    }
                    break;
                case ParentObjectType.Robot:
                    {
                        isThrow = true;
                    }
                    break;
                case ParentObjectType.Task:
                    {
                        isThrow = true;
                    }
                    break;
                default:
                    {
                        isThrow = true;
                    }
                    break;
            }
            if (isThrow)
            {
                throw new NotImplementedException();
            }
            return returnValue;
        }
        /// <summary>
        /// Writing a system variable throws NotImplementedException for every parent type, so
        /// system variables are read-only.
        /// </summary>
        private void PutSystemVariableValue(object value)
        {
            SystemVariableInfo info = GetSystemVariableInfo();
            bool isThrow = false;
            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    {
                        isThrow = true;
                    }
                    break;
                case ParentObjectType.Extension:
                    {
                        isThrow = true;
                    }
                    break;
                case ParentObjectType.File:
                    {
                        isThrow = true;
                    }
                    break;
                case ParentObjectType.Robot:
                    {
                        isThrow = true;
                    }
                    break;
                case ParentObjectType.Task:
                    {
                        isThrow = true;
                    }
                    break;
                default:
                    {
                        isThrow = true;
                    }
                    break;
            }
            if (isThrow)
            {
                throw new NotImplementedException();
            }
        }
        /// <summary>
        /// The only supported write: under a controller whose CloudRoot is set, the value is handed
        /// unconverted to Upload together with the stored overwrite flag and destination path. A
        /// null CloudRoot, or any other parent type, throws NotImplementedException.
        /// </summary>
        private void PutUserVariableValue(object value)
        {
            UserVariableInfo info = GetUserVariableInfo();
            bool isThrow = false;
            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    {
                        if (_clsProvCtrl.CloudRoot != null)
                        {
                            _clsProvCtrl.Upload(_optionOverwrite,_optionStoragePath, value);
                        }
                        else
                        {
                            isThrow = true;
                        }
                    }
                    break;
                case ParentObjectType.Extension:
                    {
                        isThrow = true;
                    }
                    break;
                case ParentObjectType.File:
                    {
                        isThrow = true;
                    }
                    break;
                case ParentObjectType.Robot:
                    {
                        isThrow = true;
                    }
                    break;
                case ParentObjectType.Task:
                    {
                        isThrow = true;
                    }
                    break;
                default:
                    {
                        isThrow = true;
                    }
                    break;
            }
            if (isThrow)
            {
                throw new NotImplementedException();
            }
        }

        #endregion
    }
}
