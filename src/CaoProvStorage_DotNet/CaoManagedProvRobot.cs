/*
 * Provides the robot object of the provider. Its working members list variable names and create
 * variables. The name list is read from a static map held by the controller class, which the task
 * class also reads. Only keys tagged with the robot parent type are returned. Variable creation
 * gives back a new variable object whatever name or option is requested.
 */
using System;
using System.Collections.Generic;

using ORiN2;
using ORiN2.CAO.Provider.Types;
using ORiN2.CAO.Provider.Utility;
using ORiN2.CAO.Provider.Exception;
using ORiN2.ManagedCaoProvBase;

using System.Runtime.InteropServices;

using CaoProvGoogleCloudStorage.CloudStorage;

namespace GoogleCloudStorage
{
    /// <summary>
    /// ComVisible(false) leaves this class out of COM registration, unlike the message class, which
    /// is COM-visible with a fixed GUID.
    /// </summary>
    [ComVisible(false)]
	[Serializable]
	public class CaoManagedProvRobot : CaoManagedProvRobotBase
	{

		public CaoManagedProvRobot() : base()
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

		public override void Accelerate(int lAxis, float fAccel, float fDecel)
		{
            throw new NotImplementedException("The method or operation is not implemented.");
		}

		public override int Attribute
		{
            get { throw new NotImplementedException("The method or operation is not implemented."); }
		}

		public override void Change(string bstrName)
		{
            throw new NotImplementedException("The method or operation is not implemented.");
		}

		public override void Chuck(string bstrOption)
		{
            throw new NotImplementedException("The method or operation is not implemented.");
		}

		public override void Drive(int lNo, float fMov, string bstrOpt)
		{
            throw new NotImplementedException("The method or operation is not implemented.");
		}
        protected override object FinalExecute(string bstrCommand, object vntParam)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }
		public override void GoHome()
		{
            throw new NotImplementedException("The method or operation is not implemented.");
		}

		public override void Halt(string bstrOption)
		{
            throw new NotImplementedException("The method or operation is not implemented.");
		}

		public override string Help
		{
            get { throw new NotImplementedException("The method or operation is not implemented."); }
		}

		public override void Hold(string bstrOption)
		{
            throw new NotImplementedException("The method or operation is not implemented.");
		}

		public override object ID
		{
            get { throw new NotImplementedException("The method or operation is not implemented."); }
            set { throw new NotImplementedException("The method or operation is not implemented."); }
		}

		public override void Move(int lComp, object vntPose, string bstrOpt)
		{
            throw new NotImplementedException("The method or operation is not implemented.");
		}

		public override void Rotate(object vntRotSuf, float fDeg, object vntPivot, string bstrOpt)
		{
            throw new NotImplementedException("The method or operation is not implemented.");
		}

		public override void Speed(int lAxis, float fSpeed)
		{
            throw new NotImplementedException("The method or operation is not implemented.");
        }

		public override void Unchuck(string bstrOption)
		{
            throw new NotImplementedException("The method or operation is not implemented.");
		}

		public override void Unhold(string bstrOption)
		{
            throw new NotImplementedException("The method or operation is not implemented.");
		}

        /// <summary>
        /// A new list is built on every call, so names added to the controller's map later appear
        /// on the next call. bstrOption plays no part in the result. The list comes back as a
        /// string[] inside an object.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            var names = new List<string>();

            // Only the keys of the map are read here; its values are not used.
            foreach (var item in CaoManagedProvController.systemVariableMap.Keys)
            {
                // Names are added in the order the map enumerates its keys, with no
                // de-duplication. Given keys A (Robot), B (Task) and C (Robot), the result is
                // ["A", "C"]. Two Robot keys with the same Name would put that name in twice.
                if (item.ParentObject == ParentObjectType.Robot) { names.Add(item.Name); }
            }

            // When no key is tagged Robot, or the map is empty, the result is a zero-length array,
            // not null.
            return names.ToArray();
        }

        /// <summary>
        /// Neither name nor option is used. Every call gives back a new, separately created
        /// variable, even for a name requested before.
        /// </summary>
        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }

#endregion CaoObjectメソッド
	}
}
