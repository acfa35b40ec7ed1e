using System;
using System.Collections.Generic;
using System.IO;
using Google.Apis.Storage.v1.Data;

namespace CaoProvGoogleCloudStorage.CloudStorage
{
    public enum FileSystemType
    {
        Unknown = 0,
        File = 1,
        Directory = 2,
    }

    internal interface IStorage
    {
        string StorageObjectkey { get; }

        /// <summary>
        /// Get a name of the object
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Get a parent path of the object.
        /// </summary>
        string ParentFullName { get; }

        /// <summary>
        /// Get a full path of the object
        /// </summary>
        string FullName { get; }

        /// <summary>
        /// Get a size of the file.
        /// </summary>
        int Size { get; }


        /// <summary>
        /// Get or set file type.
        /// </summary>
        /// <remarks>
        /// the attribute use only internal object.
        /// </remarks>
        bool IsCaoFileObject { get; set; }

        /// <summary>
        /// Get the last write time of the object.
        /// </summary>
        DateTime LastWriteTime { get; }

        /// <summary>
        /// Determines whether a specified file/folder path refers to an existing file/folder.
        /// </summary>
        bool Exists { get; }

        /// <summary>
        /// Find a object type of file/folder.
        /// </summary>
        FileSystemType Type { get; }


        /// <summary>
        /// Create a new file, or folder at the createPath of the current object folder
        /// </summary>
        /// <param name="createPath">specified path for a creating an object</param>
        /// <returns></returns>
        IStorage Create(string createPath);

        IStorage CreateUnderPath(string createPath, FileSystemType fileType = FileSystemType.Directory, bool bCreateVirtualToReal=false);

        /// <summary>
        /// Get the object at the specified path.
        /// </summary>
        /// <param name="path">specified path of the object</param>
        /// <returns></returns>
        IStorage GetObject(string path);

        /// <summary>
        /// copy the current object to copyPath folder.
        /// </summary>
        /// <remarks>
        /// when copying a file to a destination folder, folder specified in copyPath must be existed.
        /// but when a folder is specified to the destination folder, the folder should not exists.
        /// </remarks>
        /// <param name="path">specified path for a copying file or folder.</param>
        void CopyTo(string path, bool overwrite);

        /// <summary>
        /// move the current object to movePath folder.
        /// </summary>
        /// <remarks>
        /// when moving a file to a destination folder, folder specified in movePath must be existed.
        /// but when a folder is specified to the destination folder, the folder should not exists.
        /// </remarks>
        /// <param name="path">specified path for a moving file or folder.</param>
        void MoveTo(string path, bool overwrite);

        /// <summary>
        /// Delete the current object.
        /// </summary>
        void Delete();

        /// <summary>
        /// get the value of the Storage object.
        /// </summary>
        /// <returns></returns>
        string GetString();


        /// <summary>
        /// get the binary data of the Storage object.
        /// </summary>
        /// <returns></returns>
        byte[] GetRawData();

        /// <summary>
        /// set the value of the Storage object.
        /// </summary>
        /// <param name="value"></param>
        void SetString(string value);

        /// <summary>
        /// set the binary data of the Storage object.
        /// </summary>
        /// <param name="value"></param>
        void SetRawData(byte[] value);

        void Download(string destLocalPath, bool overwrite);

        void Upload(string cloudPath, string localPath, bool overwrite);


        /// <summary>
        /// Get collection of the all objects in the current folder.
        /// </summary>
        /// <param name="searchPath">specified folder path for the search</param>
        /// <param name="searchOption">specified to recursive file/folder search</param>
        /// <returns></returns>
        IEnumerable<IStorage> EnumerateObjects(string searchPath, System.IO.SearchOption searchOption);

        IEnumerable<IStorage> EnumerateSearchObjects(string searchPattern, System.IO.SearchOption searchOption, bool bEntityOnly = false);

        /// <summary>
        /// get collection of file/folder matched the search query
        /// </summary>
        /// <param name="topPath">query for search target</param>
        /// <param name="searchOption">specified to use for all folder search</param>
        /// <param name="bEntityOnly">output include file/folder</param>
        /// <returns></returns>
        List<IStorage> GetFolderObjects(string topPath, System.IO.SearchOption searchOption, bool bEntityOnly = false);


        /// <summary>
        /// get the file list all under path.
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        string[] GetAllObjectPath(string filter);
    }
}
