using System;
using System.IO;
using ORiN2.CAO.Provider.Utility;
using CaoProvGoogleCloudStorage.CloudStorage;

namespace GoogleCloudStorage
{
    /// <summary>
    /// Reads the option of AddFile: Type=[File or Directory],Name=[file name]
    /// </summary>
    internal class AddFileParser
    {
        public AddFileParser() { }

        public AddFileParser(AddFileParser source)
        {
            FileName = source.FileName;
            FilePath = source.FilePath;
            FileType = source.FileType;
            CreateFlag = source.CreateFlag;
        }

        /// <summary>
        /// The name as given: an absolute path, or a path relative to the directory File object.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// The folder part of the name.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// The type given by Type=; Unknown when it is not given.
        /// </summary>
        public FileSystemType FileType { get; set; }

        /// <summary>
        /// A Type is given, so the file or folder is created when missing.
        /// </summary>
        public bool CreateFlag { get; set; }

        public void ParseOption(string bstrOption)
        {
            var option = new OptionStringParser(bstrOption);

            FileName = option["Name"];
            FilePath = UnixPath.GetDirectoryName(UnixPath.DelEndSeparator(FileName));
            FileType = FileSystemType.Unknown;

            if (option.ContainsKey("Type"))
            {
                FileSystemType type;
                if (!Enum.TryParse(option["Type"], true, out type) || type == FileSystemType.Unknown)
                {
                    throw new ArgumentException(string.Format("Wrong argument specification. Parameter Name={0}", "Type"));
                }
                FileType = type;
            }
            CreateFlag = FileType != FileSystemType.Unknown;
        }
    }
}
