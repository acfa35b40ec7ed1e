/*
 * Supplies the extension object type for this CAO managed provider on top of
 * CaoManagedProvExtensionBase. Its variable-name listing reads the controller's shared static
 * systemVariableMap and keeps only the entries registered for the Extension parent type. Variable
 * creation hands back a fresh CaoManagedProvVariable for each request. The remaining overridden
 * members throw NotImplementedException when called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;

namespace GoogleCloudStorage
{
    /// <summary>
    /// ComVisible(false) keeps this class out of COM type export, and Serializable lets runtime
    /// serialization include its instances.
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    public class CaoManagedProvExtension : CaoManagedProvExtensionBase
    {
        public CaoManagedProvExtension()
        {
        }

        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        protected override void DisposeManagedObjects()
        {
        }

        protected override void DisposeUnmanagedObjects()
        {
        }

        #region Public Method
        public override int Attribute
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }

        protected override object FinalExecute(string bstrCommand, object vntParam)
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

        /// <summary>
        /// The list is rebuilt on every call from the static map's keys, so it reflects whatever
        /// the map holds at that moment, and bstrOption is ignored. With no Extension keys the
        /// caller gets an empty string array. Names come back in the map's key enumeration order.
        /// If two keys carry the same Name, that name appears twice.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            List<string> result = new List<string>();
            foreach (SystemVariableInfo svi in CaoManagedProvController.systemVariableMap.Keys)
            {
                if (svi.ParentObject == ParentObjectType.Extension)
                {
                    result.Add(svi.Name);
                }
            }
            return result.ToArray();
        }
        #endregion

        #region Protected Method
        /// <summary>
        /// Each call builds a new, separate CaoManagedProvVariable, and the name and option are not
        /// passed to it here.
        /// </summary>
        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }
        #endregion

    }
}
