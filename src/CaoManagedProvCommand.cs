/*
 * Supplies the command object type for this CAO managed provider by overriding the members of
 * CaoManagedProvCommandBase. The initialization and disposal hooks do nothing, so a command
 * created here holds no state of its own. Every other overridden property accessor and method
 * throws NotImplementedException when called, so none of them returns a value to the caller.
 */
using System;
using System.Runtime.InteropServices;
using ORiN2.CAO.Provider.Utility;
using ORiN2.ManagedCaoProvBase;
using System.Resources;
using CaoProvGoogleCloudStorage;

namespace GoogleCloudStorage
{
    /// <summary>
    /// ComVisible(false) keeps this class out of COM type export, and Serializable lets runtime
    /// serialization include its instances.
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    public class CaoManagedProvCommand : CaoManagedProvCommandBase
    {
        #region 初期化/終了時処理
        /// <summary>
        /// The name, option string and parent provider passed in are not stored, so no later member
        /// can read them back from this object.
        /// </summary>
        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
        }

        /// <summary>
        /// Nothing is acquired during initialization, so there are no managed objects to release
        /// here.
        /// </summary>
        protected override void DisposeManagedObjects()
        {
        }

        /// <summary>
        /// For the same reason there are no unmanaged resources to free.
        /// </summary>
        protected override void DisposeUnmanagedObjects()
        {
        }
        #endregion

        #region Public Property
        public override int Attribute
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }

        public override void Cancel()
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override object Execute(int lOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override string Help
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }

        public override object ID
        {
            get
            {
                throw new System.NotImplementedException("The method or operation is not implemented.");
            }
            set
            {
                throw new System.NotImplementedException("The method or operation is not implemented.");
            }
        }

        public override object Parameters
        {
            get
            {
                throw new System.NotImplementedException("The method or operation is not implemented.");
            }
            set
            {
                throw new System.NotImplementedException("The method or operation is not implemented.");
            }
        }

        public override int State
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }

        public override int Timeout
        {
            get
            {
                throw new System.NotImplementedException("The method or operation is not implemented.");
            }
            set
            {
                throw new System.NotImplementedException("The method or operation is not implemented.");
            }
        }
        #endregion
    }
}
