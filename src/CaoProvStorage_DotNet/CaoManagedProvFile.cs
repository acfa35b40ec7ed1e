/*
 * Exposes a single cloud storage object, either a file or a directory, as a CAO file object.
 * FinalInitialize reads the option string and checks the name. It then finds or creates the
 * storage object, either under the controller's CloudRoot or inside a parent file object that is a
 * directory, and keeps it in CurrentObject. Most members then run AssertObjectDeleted and hand the
 * work to CurrentObject. Each of them logs any exception before rethrowing it, and logs the call
 * in a finally block. CurrentObject is null until FinalInitialize succeeds, so any other member
 * called before that fails.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;

using ORiN2;
using ORiN2.CAO.Provider.Types;
using ORiN2.CAO.Provider.Utility;
using ORiN2.CAO.Provider.Exception;
using ORiN2.ManagedCaoProvBase;

using CaoProvGoogleCloudStorage;
using CaoProvGoogleCloudStorage.CloudStorage;

namespace GoogleCloudStorage
{
    [Serializable]
    [ComVisible(false)]
    public class CaoManagedProvFile : CaoManagedProvFileBase
    {
        /// <summary>
        /// Assigned only by the two AddFile helpers during FinalInitialize. AddFileFromCaoFile also
        /// reads the parent instance's value of this property, which works because private members
        /// are visible across instances of the same class.
        /// </summary>
        private IStorage CurrentObject { get; set; }

        public CaoManagedProvFile() : base() { }

        #region CaoObect 初期化処理

        /// <summary>
        /// CaoManagedProvFileの最終初期化処理
        /// </summary>
        /// <param name="bstrName">オブジェクトの名称</param>
        /// <param name="bstrOption">オブジェクトのオプションキー</param>
        /// <param name="parent">オブジェクトの親オブジェクト参照</param> 
        /// <para>オプションについて</para>
        /// <para>option=Type=[File or Directory],Name=[ファイル名]</para>
        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            try
            {
                // Gives FileName, FilePath, FileType and CreateFlag, which drive every later check
                // and lookup in initialization.
                var addParser = new AddFileParser();
                addParser.ParseOption(bstrOption);

                // A missing or empty Name is rejected before any storage lookup is made.
                if (string.IsNullOrEmpty(addParser.FileName)) { throw new ArgumentException(
                    string.Format("This Parameter is required. Parameter Name={0}", "Name")); }
                
                // The Windows separator is refused in all cases, whether or not the object is
                // being created.
                if (addParser.FileName.Contains(WindowsPath.PathSeparatorChar)) { throw new IOException("Invalid file path is specified."); }

                // The Unix invalid-character check runs only when CreateFlag is set, so names used
                // only to look up an existing object skip it.
                if (addParser.CreateFlag && UnixPath.ContainInvalidChar(addParser.FileName))
                { throw new IOException("Invalid file path is specified."); }

                // A file-object parent resolves the name inside its own directory. Any other
                // parent is treated as a controller and resolved from its CloudRoot.
                if (parent is CaoManagedProvFile) { AddFileFromCaoFile(addParser, parent); }
                else { AddFileFromCaoController(addParser, parent); }

                this.CurrentObject.IsCaoFileObject = true;
            }
            catch (Exception ex) { TraceEx.TraceError(ex.ToString()); throw; }
            finally
            {
                // Runs on both success and failure, and writes null arguments as the text "null"
                // so that formatting the message cannot throw.
                TraceEx.TraceInformation("{0} command was executed.", "StorageCaoFile.FinalInitialize");
                TraceEx.TraceInformation("Comand Parameter = [{0}]", 
                    string.Format("bstrName=[{0}],bstrOption=[{1}]", bstrName ?? "null", bstrOption ?? "null"));
            }
        }

        /// <summary>
        /// Nothing to release here; the storage object held in CurrentObject is not disposed by
        /// this class.
        /// </summary>
        protected override void DisposeManagedObjects() { }

        protected override void DisposeUnmanagedObjects() { }

        #endregion CaoObect 初期化処理

        #region CaoObject メソッド

        /// <summary>
        /// CaoFileオブジェクトの属性値
        /// </summary>
        /// <returns>
        /// <para>１６進数で記述される定数のビット演算</para>
        /// <para>Directoryの場合、16 (00000010)</para>
        /// <para>Fileの場合、128 (00000080)</para>
        /// </returns>
        public override int Attribute
        {
            get
            {
                try
                {
                    AssertObjectDeleted();

                    // A directory type gives 16 and any other type gives 128, so a file, for
                    // example, reports 128.
                    return (FileSystemTypeUtility.IsDirectory(CurrentObject.Type)) ? 16 : 128;
                }
                catch (Exception ex) { TraceEx.TraceError(ex.ToString()); throw; }
                finally { TraceEx.TraceInformation("{0} command was executed.", "StorageCaoFile.Attribute"); }
            }
        }

        /// <summary>
        /// CaoFileオブジェクトをコピーする
        /// </summary>
        /// <param name="bstrName">コピー先のファイルの完全パス</param>
        /// <param name="bstrOption">パラメータを<key>=<value>の形式で，複数のパラメータを,で区切った文字列</param>
        /// <para>bstrOptionに指定するパラメータは以下のパラメータをサポートする。：</para>
        /// <para>keys:value				説明</para>
        /// <para>Overwrite=[true or false]	上書きコピーの有無。falseの場合、指定したファイルが存在していればエラーを返す。true省略可</para>
        /// <para>コピー先のファイルのファイルパスは完全パスを記述すること。</para>
        /// <para>option = Overwrite=true</para>
        public override void Copy(string bstrName, string bstrOption)
        {
            try
            {
                // The name is checked before AssertObjectDeleted, so a bad target name fails even
                // when the source no longer exists.
                if (bstrName.Contains(WindowsPath.PathSeparatorChar)) { throw new IOException("Invalid file path is specified."); }

                if (UnixPath.ContainInvalidChar(bstrName)) { throw new IOException("Invalid file path is specified."); }

                AssertObjectDeleted();

                var option = new OptionStringParser(bstrOption);

                // Without an Overwrite key, copying does not overwrite. bool.TryParse accepts only
                // true or false, in any letter case, so "Overwrite=yes" raises ArgumentException
                // instead of defaulting.
                bool overWrite = false;
                if (option.ContainsKey("Overwrite"))
                { if (!bool.TryParse(option["Overwrite"], out overWrite)) { throw new ArgumentException(
                    string.Format("This Parameter is required. Parameter Name={0}", "Overwrite")); } }

                // Checking whether the target exists and honouring overWrite is left to the
                // storage object.
                this.CurrentObject.CopyTo(bstrName, overWrite);
            }
            catch (Exception ex) { TraceEx.TraceError(ex.ToString()); throw; }
            finally
            {
                TraceEx.TraceInformation("{0} command was executed.", "StorageCaoFile.Copy");
                TraceEx.TraceInformation("Comand Parameter = [{0}]", 
                    string.Format("bstrName=[{0}],bstrOption=[{1}]", bstrName ?? "null", bstrOption ?? "null"));
            }
        }

        public override object DateCreated
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override object DateLastAccessed
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }
        
        public override object DateLastModified
        {
            get
            {
                try
                {
                    AssertObjectDeleted();

                    // Returned as a boxed object taken from the storage object's LastWriteTime.
                    return this.CurrentObject.LastWriteTime;
                }
                catch (Exception ex) { TraceEx.TraceError(ex.ToString()); throw; }
                finally { TraceEx.TraceInformation("{0} command was executed.", "StorageCaoFile.DateLastModified"); }
            }
        }

        /// <summary>
        /// CaoFileオブジェクトを削除する
        /// </summary>
        /// <param name="bstrOption">パラメータを<key>=<value>の形式で，複数のパラメータを,で区切った文字列</param>
        /// <para>ファイルが存在しなければエラーを戻す。</para>
        public override void Delete(string bstrOption)
        {
            try
            {
                AssertObjectDeleted();

                // bstrOption is only logged, never parsed.
                this.CurrentObject.Delete();
            }
            catch (Exception ex) { TraceEx.TraceError(ex.ToString()); throw; }
            finally
            {
                TraceEx.TraceInformation("{0} command was executed.", "StorageCaoFile.Delete");
                TraceEx.TraceInformation("Comand Parameter = [{0}]", 
                    string.Format("bstrOption=[{0}]", bstrOption ?? "null"));
            }
        }

        protected override object FinalExecute(string bstrCommand, object vntParam)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override string Help
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override object ID
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
            set { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        /// <summary>
        /// CaoFileオブジェクトを移動する
        /// </summary>
        /// <param name="bstrName">移動先のファイルの完全パス</param>
        /// <param name="bstrOption">パラメータを<key>=<value>の形式で，複数のパラメータを,で区切った文字列</param>
        /// <para>bstrOptionに指定するパラメータは以下のパラメータをサポートする。：</para>
        /// <para>key:value				説明</para>
        /// <para>Overwrite=[true or false]	上書きコピーの有無。falseの場合、指定したファイルが存在していればエラーを返す。true省略可</para>
        /// <para>移動先のファイルのファイルパスは完全パスを記述すること。</para>
        /// <para>option = Overwrite=true</para>
        public override void Move(string bstrName, string bstrOption)
        {
            try
            {
                // Unlike Copy, the existence check runs first, and the name is not tested for the
                // Windows separator, only for Unix invalid characters.
                AssertObjectDeleted();

                if (UnixPath.ContainInvalidChar(bstrName)) { throw new IOException("Invalid file path is specified."); }

                var option = new OptionStringParser(bstrOption);

                bool overWrite = false;
                // Overwrite is parsed with the same rules as in Copy: it defaults to false, and a
                // value other than true or false throws.
                if (option.ContainsKey("Overwrite"))
                { if (!bool.TryParse(option["Overwrite"], out overWrite)) { throw new ArgumentException(
                    string.Format("This Parameter is required. Parameter Name={0}", "Overwrite")); } }

                this.CurrentObject.MoveTo(bstrName, overWrite);
            }
            catch (Exception ex) { TraceEx.TraceError(ex.ToString()); throw; }
            finally
            {
                TraceEx.TraceInformation("{0} command was executed.", "StorageCaoFile.Move");
                TraceEx.TraceInformation("Comand Parameter = [{0}]", 
                    string.Format("bstrName=[{0}],bstrOption=[{1}]", bstrName ?? "null", bstrOption ?? "null"));
            }
        }

        /// <summary>
        /// CaoFileオブジェクトの保存場所のパスを取得する。
        /// </summary>
        public override string Path
        {
            get
            {
                try
                {
                    AssertObjectDeleted();

                    // The storage object's full path, for example including the trailing separator
                    // for a directory created through AddEndSeparator.
                    return this.CurrentObject.FullName;
                }
                catch (Exception ex) { TraceEx.TraceError(ex.ToString()); throw; }
                finally { TraceEx.TraceInformation("{0} command was executed.", "StorageCaoFile.Path"); }
            }
        }

        /// <summary>
        /// CaoFileオブジェクトのRunメソッド
        /// </summary>
        /// <param name="bstrOption">任意のオプション文字列</param>
        /// <remarks>未実装の為、未サポートエラーを戻す</remarks>
        public override string Run(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override int Size
        {
            get
            {
                try
                {
                    AssertObjectDeleted();

                    // Read directly from the storage object after the existence check.
                    return this.CurrentObject.Size;
                }
                catch (Exception ex) { TraceEx.TraceError(ex.ToString()); throw; }
                finally { TraceEx.TraceInformation("{0} command was executed.", "GoogleCloud.Size"); }
            }
        }

        /// <seealso cref="System.IO.FileInfo"/>
        /// <seealso cref="System.IO.Path"/>
        public override string Type
        {
            get
            {
                try
                {
                    AssertObjectDeleted();

                    // Returns the extension of Name with its original casing, so "report.TXT"
                    // gives ".TXT" and "README" gives an empty string. Directories are refused.
                    if (FileSystemTypeUtility.IsFile(CurrentObject.Type)) { return System.IO.Path.GetExtension(CurrentObject.Name); }
                    else { throw new NotSupportedException("This function is not supported."); }
                    
                }
                catch (Exception ex) { TraceEx.TraceError(ex.ToString()); throw; }
                finally { TraceEx.TraceInformation("{0} command was executed.", "StorageCaoFile.Type"); }
            }
        }

        /// <summary>
        /// ファイルの内容を取得・設定する。拡張子が.txtの場合は文字列、それ以外はバイト配列で扱う
        /// </summary>
        public override object Value
        {
            get
            {
                try
                {
                    AssertObjectDeleted();

                    // Goes through the Type property, so reading the value of a directory throws
                    // NotSupportedException. ToLower makes ".TXT" match, so "a.TXT" is read as a
                    // string and "a.bin" as raw bytes.
                    if(this.Type.ToLower() == ".txt") { return this.CurrentObject.GetString(); }

                    return this.CurrentObject.GetRawData();
                }
                catch (Exception ex) { TraceEx.TraceError(ex.ToString()); throw; }
                finally { TraceEx.TraceInformation("{0} command was executed.", "StorageCaoFile.Value::get"); }
            }
            set
            {
                try
                {
                    AssertObjectDeleted();

                    // The write path is chosen by the runtime type of value, not by the extension,
                    // so a string written to "a.bin" still goes through SetString. Any value that
                    // is neither a string nor a byte[] fails in the cast.
                    if (value is string) { CurrentObject.SetString(value as string); }
                    else { CurrentObject.SetRawData((byte[])value); }
                }
                catch (Exception ex) { TraceEx.TraceError(ex.ToString()); throw; }
                finally { TraceEx.TraceInformation("{0} command was executed.", "StorageCaoFile.Value::set"); }
            }
        }

        /// <summary>
        /// Directoryオブジェクトに含まれるFileオブジェクトのファイル名一覧を返す
        /// </summary>
        /// <param name="bstrOption">パラメータを<key>=<value>の形式で，複数のパラメータを,で区切った文字列</param>
        /// <returns>ファイル名一覧の配列</returns>
        /// <para>bstrOptionに指定するパラメータは以下のパラメータをサポートする。：</para>
        /// <para>keys:value					説明</para>
        /// <para>Filter=[指定ファイル名のフィルタ]	指定ファイル名のフィルタ</para>
        /// <para>ワイルドカードの利用が可能となります</para>
        /// <para>option = Filter=*.*</para>
        public override object get_FileNames(string bstrOption)
        {
            try
            {
                AssertObjectDeleted();

                var option = new OptionStringParser(bstrOption);

                // With no Filter key the wildcard "*.*" is used.
                string filter = "*.*";
                if (option.ContainsKey("Filter")) { filter = option["Filter"]; }

                // A filter starting with the Unix separator returns an empty array instead of
                // searching.
                if(filter.StartsWith(UnixPath.PathSeparatorChar.ToString())) { return new string[] { }; }

                // A non-empty AllDirectorys value bypasses the filter completely. Its result is
                // returned as GetAllObjectPath produces it, without sorting.
                if (option.ContainsKey("AllDirectorys") && !string.IsNullOrEmpty(option["AllDirectorys"]))
                    { return this.CurrentObject.GetAllObjectPath(option["AllDirectorys"]); }

                // Searches only the top level and keeps just each object's Name.
                string[] collection = this.CurrentObject
                    .EnumerateSearchObjects(filter, SearchOption.TopDirectoryOnly, false)
                    .Select(file => file.Name).ToArray();
                // Sorted with the default string comparer, so the order depends on the current
                // culture rather than on ordinal character codes.
                Array.Sort(collection);
                return collection;
            }
            catch (Exception ex) { TraceEx.TraceError(ex.ToString()); throw; }
            finally
            {
                TraceEx.TraceInformation("{0} command was executed.", "StorageCaoFile.get_FileNames");
                TraceEx.TraceInformation("Comand Parameter = [{0}]", string.Format("bstrOption=[{0}]", bstrOption ?? "null"));
            }
        }

        /// <summary>
        /// CaoFileオブジェクトの変数オブジェクト名一覧を返す
        /// </summary>
        /// <param name="bstrOption">パラメータを<key>=<value>の形式で，複数のパラメータを,で区切った文字列</param>
        /// <returns>変数オブジェクト名の名前一覧の配列</returns>
        public override object get_VariableNames(string bstrOption)
        {
            // Needs no existence check, because it reads only the controller's static variable
            // map.
            var names = new List<string>();

            foreach (var item in CaoManagedProvController.systemVariableMap.Keys)
            {
                // Keeps only entries whose ParentObject is File. The result follows the map's key
                // order and is not sorted.
                if (item.ParentObject == ParentObjectType.File) { names.Add(item.Name); }
            }

            return names.ToArray();
        }

        #endregion CaoObject メソッド

        protected override CaoManagedProvFileBase CreateFile(string name, string option)
        {
            try
            {
                AssertObjectDeleted();

                // Only a directory can hold child files. The returned instance has no storage
                // object until its own FinalInitialize runs.
                if (FileSystemTypeUtility.IsDirectory(CurrentObject.Type))
                    { return new CaoManagedProvFile(); }
                else { throw new NotSupportedException("This function is not supported."); }
            }
            catch (Exception ex) { TraceEx.TraceError(ex.ToString()); throw; }
            finally { TraceEx.TraceInformation("{0} command was executed.", "StorageCaoFile.CreateFile"); }
        }

        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            // Any name and option are accepted, and the file's existence is not checked.
            return new CaoManagedProvVariable();
        }

        /// <summary>
        /// 対象ファイルの存在をチェックする
        /// </summary>
        private void AssertObjectDeleted()
        {
            // Directories skip the existence test, whether recognised by a path that reads as a
            // folder or by their Directory type. Such an object can therefore pass even if the
            // directory has gone.
            if (CurrentObject.FullName.IsFolderString() || CurrentObject.Type == FileSystemType.Directory) { return; }

            // For files, Exists is re-read on every call, so an object removed outside this
            // instance makes the next member call fail.
            if (!this.CurrentObject.Exists) { throw new IOException("No such file or directory."); }
        }

        /// <summary>
        /// Caoファイル生成処理 Controllerからの生成
        /// </summary>
        /// <param name="option">追加ファイルオプション解析用クラス</param>
        /// <param name="parent">親CaoManagedProvBaseインスタンス</param>
        private void AddFileFromCaoController(AddFileParser option, CaoManagedProvBase parent)
        {
            // Built from option before FileName is changed below. Its FileName, as first given,
            // later decides whether a failed lookup reports a missing directory or a missing file.
            var parser = new AddFileParser(option);

            // FilePath must be rooted according to System.IO.Path.IsPathRooted. A relative value
            // such as "dir" is rejected, while one starting with a separator passes.
            if (!System.IO.Path.IsPathRooted(option.FilePath))
            { throw new IOException("Must be an absolute path."); }

            var controller = parent as CaoManagedProvController;

            if (option.FileType == FileSystemType.File)
            {
                // A name marked as a File must not read as a folder.
                if (option.FileName.IsFolderString())
                { throw new IOException("Invalid file path is specified."); }
            }
            else if (option.FileType == FileSystemType.Directory)
            {
                // A name marked as a Directory gets a trailing separator, so "logs" is looked up
                // as the folder form of "logs".
                option.FileName = option.FileName.AddEndSeparator();
            }

            // The trailing separator makes the lookup address the folder form of FilePath. A null
            // result means no such directory.
            var dir = controller.CloudRoot.GetObject(option.FilePath.AddEndSeparator());
            if (dir == null) { throw new DirectoryNotFoundException("No such directory."); }

            // The path given as the parent location must not name a file.
            if (FileSystemTypeUtility.IsFile(dir.Type))
            { throw new IOException("Invalid file path is specified."); }

            // Null when nothing exists at the combined path. The branches below then either retry
            // or create.
            this.CurrentObject = controller.CloudRoot.GetObject(UnixPath.Combine(dir.FullName, option.FileName));

            // 生成フラグが立っておらず、ファイルが存在しない場合の処理
            if (!option.CreateFlag && this.CurrentObject == null)
            {
                // ファイルタイプ不明で、ファイル名がディレクトリを表していない場合
                if (option.FileType == FileSystemType.Unknown && !option.FileName.IsFolderString())
                {
                    // When the type is Unknown and nothing was found under the plain name, the
                    // lookup is retried in folder form. For example, "data" is tried again as the
                    // folder "data".
                    option.FileName = option.FileName.AddEndSeparator();

                    this.CurrentObject = controller.CloudRoot.GetObject(UnixPath.Combine(dir.FullName, option.FileName));
                }

                if (!option.CreateFlag && this.CurrentObject == null)
                {
                    // parser still holds the name as given, so "data" reports a missing file even
                    // though the folder form was also tried.
                    if (parser.FileName.IsFolderString()) { throw new DirectoryNotFoundException("No such directory."); }
                    else { throw new IOException("No such file or directory."); }
                }
            }

            // 生成フラグが立っている場合の処理
            if (option.FileType != FileSystemType.Unknown)
            {
                // An object found by the lookup is kept. Otherwise it is created with the false
                // argument. When FileType is Unknown this whole block is skipped, so a missing
                // object leaves CurrentObject null.
                this.CurrentObject = this.CurrentObject ?? dir.CreateUnderPath(option.FileName, option.FileType, false);

                if (this.CurrentObject != null)
                {
                    // ディレクトリ生成の場合
                    if (option.CreateFlag && !this.CurrentObject.Exists
                        && option.FileType == FileSystemType.Directory)
                    {
                        // With CreateFlag set, a directory that does not exist yet is created
                        // again with the true argument.
                        this.CurrentObject = dir.CreateUnderPath(option.FileName, option.FileType, true);
                    }
                    // ファイル生成で存在しないまたは、違う場合は強制作成
                    else if (option.CreateFlag && this.CurrentObject.Type != option.FileType
                        && option.FileType == FileSystemType.File)
                    {
                        // With CreateFlag set, an object found with a different type than the
                        // requested File is replaced by a new file at the same name.
                        this.CurrentObject = dir.CreateUnderPath(option.FileName, option.FileType, false);
                    }
                }
            }
        }

        /// <summary>
        /// Caoファイル生成処理 Fileオブジェクトからの生成
        /// </summary>
        /// <param name="option">追加ファイルオプション解析用クラス</param>
        /// <param name="parent">親CaoManagedProvBaseインスタンス</param>
        private void AddFileFromCaoFile(AddFileParser option, CaoManagedProvBase parent)
        {
            // The parent's storage object is the base for every lookup and creation below.
            var tempParent = parent as CaoManagedProvFile;
            var parser = new AddFileParser(option);

            if (option.FileType == FileSystemType.File)
            {
                // Inside a parent directory, a File name may neither read as a folder nor start
                // with the separator, so a name such as "/a.txt" is refused. Directory names are
                // not checked for a leading separator.
                if (option.FileName.IsFolderString() || option.FileName.StartsWith(UnixPath.PathSeparatorChar.ToString()))
                { throw new IOException("Invalid file path is specified."); }
            }
            else if (option.FileType == FileSystemType.Directory)
            {
                option.FileName = option.FileName.AddEndSeparator();
            }

            // Children can be opened only under a directory. A file parent raises
            // NotSupportedException.
            if (FileSystemTypeUtility.IsDirectory(tempParent.CurrentObject.Type))
            {
                var tempDir = tempParent.CurrentObject;
                // The lookup is made through the parent's storage object, using the full combined
                // path rather than the bare name.
                this.CurrentObject = tempDir.GetObject(UnixPath.Combine(tempDir.FullName, option.FileName));

                // 生成フラグが立っておらず、ファイルが存在しない場合
                if (!option.CreateFlag && this.CurrentObject == null)
                {
                    // ファイルタイプ不明で、表すのがファイルの場合
                    if (option.FileType == FileSystemType.Unknown && !option.FileName.IsFolderString())
                    {
                        // The same folder-form retry as in the controller path, used when the type
                        // is Unknown and the plain name was not found.
                        option.FileName = option.FileName.AddEndSeparator();

                        this.CurrentObject = tempDir.GetObject(UnixPath.Combine(tempDir.FullName, option.FileName));
                    }

                    // ファイル生成オプションが立っておらず、ファイルorディレクトリが存在しない場合
                    if (!option.CreateFlag && this.CurrentObject == null)
                    {
                        // ディレクトリを表す場合
                        if (parser.FileName.IsFolderString()) { throw new DirectoryNotFoundException("No such directory."); }
                        // それ以外はファイルを表す
                        else { throw new IOException("No such file or directory."); }
                    }
                }

                // 生成フラグが立っている場合の処理
                if (option.FileType != FileSystemType.Unknown)
                {
                    // The same find-or-create rule as in the controller path, with the parent
                    // directory as the creation base instead of the controller's root.
                    this.CurrentObject = this.CurrentObject ?? tempParent.CurrentObject.CreateUnderPath(option.FileName, option.FileType, false);

                    if (this.CurrentObject != null)
                    {
                        // ディレクトリ生成の場合
                        if (option.CreateFlag && !this.CurrentObject.Exists && option.FileType == FileSystemType.Directory)
                        {
                            // A requested directory that does not exist is created again with the
                            // true argument.
                            this.CurrentObject = tempParent.CurrentObject.CreateUnderPath(option.FileName, option.FileType, true);
                        }
                        // ファイル生成で存在しないまたは、違う場合は強制作成
                        else if (option.CreateFlag && this.CurrentObject.Type != option.FileType && option.FileType == FileSystemType.File)
                        {
                            // tempDir is the same reference as tempParent.CurrentObject, so this
                            // creates under the same parent as the lines above.
                            this.CurrentObject = tempDir.CreateUnderPath(option.FileName, option.FileType, false);
                        }
                    }
                }
            }
            else { throw new NotSupportedException("This function is not supported."); }
        }
    }
}
