/*
 * Provides the task object of the provider. Its working members list variable names and create
 * variables. Variable names are taken from the same static controller map that the robot class
 * reads. Here only keys whose parent type is Task are kept. Any requested variable comes back as a
 * new variable object built without the name or option.
 */
using System;

using ORiN2;
using ORiN2.CAO.Provider.Types;
using ORiN2.CAO.Provider.Utility;
using ORiN2.CAO.Provider.Exception;
using ORiN2.ManagedCaoProvBase;

using System.Runtime.InteropServices;
using CaoProvGoogleCloudStorage.CloudStorage;
using System.Collections.Generic;


namespace GoogleCloudStorage
{

    [ComVisible(false)]
	[Serializable]
    public class CaoManagedProvTask : CaoManagedProvTaskBase
	{

		public CaoManagedProvTask() : base()
		{ }

#region CaoObect初期化処理

        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        protected override void DisposeManagedObjects()
		{ }

        protected override void DisposeUnmanagedObjects()
		{ }

#endregion CaoObect初期化処理

#region CaoObjectメソッド

		public override int Attribute
		{
            get { throw new NotImplementedException("The method or operation is not implemented."); }
		}

		public override void Delete(string bstrOption)
		{
            throw new NotImplementedException("The method or operation is not implemented.");
		}
        protected override object FinalExecute(string bstrCommand, object vntParam)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }
		public override string FileName
		{
            get { throw new NotImplementedException("The method or operation is not implemented."); }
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

		public override void Start(int lMode, string bstrOption)
		{
            throw new NotImplementedException("The method or operation is not implemented.");
		}

		public override void Stop(int lMode, string bstrOption)
		{
            throw new NotImplementedException("The method or operation is not implemented.");
		}

        /// <summary>
        /// The list is rebuilt from the controller's static map on every call, and bstrOption is
        /// not used. Given keys A (Robot) and B (Task), the result is ["B"]. With no Task keys the
        /// result is an empty string[], not null.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            var names = new List<string>();

            foreach (var item in CaoManagedProvController.systemVariableMap.Keys)
            {
                // The filter differs from the robot class only in comparing against
                // ParentObjectType.Task. Matching names are added in map order and are not
                // de-duplicated.
                if (item.ParentObject == ParentObjectType.Task) { names.Add(item.Name); }
            }

            return names.ToArray();
        }

        /// <summary>
        /// The requested name and option are not passed on. Each call gives back a distinct new
        /// variable.
        /// </summary>
        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }

#endregion CaoObjectメソッド

	}
}
