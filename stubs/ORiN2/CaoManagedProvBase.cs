// Stand-in for DENSO's ORiN2 SDK: the managed CAO provider base classes, with the members that this provider
// overrides or reads, and the calls through which the CAO engine reaches it. It is not DENSO's library.
using System;
using System.Linq;

namespace ORiN2.ManagedCaoProvBase
{
    public abstract class CaoManagedProvBase
    {
        public string Name { get; private set; }

        public CaoManagedProvBase Parent { get; private set; }

        /// <summary>
        /// Called by the engine on a new object: sets Name and Parent, then hands on to FinalInitialize.
        /// </summary>
        public void Initialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            Name = bstrName;
            Parent = parent;
            FinalInitialize(bstrName, bstrOption, parent);
        }

        protected virtual void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
        }

        protected abstract void DisposeManagedObjects();

        protected abstract void DisposeUnmanagedObjects();
    }

    /// <summary>
    /// The engine-facing calls that the controller and the File object share.
    /// </summary>
    public abstract class CaoManagedProvFileHolderBase : CaoManagedProvBase
    {
        public object Execute(string bstrCommand, object vntParam)
        {
            return FinalExecute(bstrCommand, vntParam);
        }

        public CaoManagedProvFileBase AddFile(string bstrName, string bstrOption)
        {
            return AddChild(CreateFile(bstrName, bstrOption), bstrName, bstrOption);
        }

        public CaoManagedProvVariableBase AddVariable(string bstrName, string bstrOption)
        {
            return AddChild(CreateVariable(bstrName, bstrOption), bstrName, bstrOption);
        }

        protected abstract object FinalExecute(string bstrCommand, object vntParam);
        protected abstract CaoManagedProvFileBase CreateFile(string name, string option);
        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);

        private T AddChild<T>(T child, string bstrName, string bstrOption) where T : CaoManagedProvBase
        {
            child.Initialize(bstrName, bstrOption, this);
            return child;
        }
    }

    public abstract class CaoManagedProvControllerBase : CaoManagedProvFileHolderBase
    {
        public abstract int Attribute { get; }
        public abstract string Help { get; }

        public void Connect(string bstrName, string bstrOption)
        {
            Initialize(bstrName, bstrOption, null);
            FinalConnect(bstrName, bstrOption);
        }

        public void Disconnect()
        {
            FinalDisconnect();
        }

        protected abstract void FinalConnect(string bstrName, string bstrOption);
        protected abstract void FinalDisconnect();

        public abstract object get_CommandNames(string bstrOption);
        public abstract object get_ExtensionNames(string bstrOption);
        public abstract object get_FileNames(string bstrOption);
        public abstract object get_RobotNames(string bstrOption);
        public abstract object get_TaskNames(string bstrOption);
        public abstract object get_VariableNames(string bstrOption);

        protected abstract CaoManagedProvCommandBase CreateCommand(string name, string option);
        protected abstract CaoManagedProvExtensionBase CreateExtension(string name, string option);
        protected abstract CaoManagedProvRobotBase CreateRobot(string name, string option);
        protected abstract CaoManagedProvTaskBase CreateTask(string name, string option);
    }

    public abstract class CaoManagedProvOutprocessControllerBase : CaoManagedProvControllerBase
    {
        /// <summary>
        /// Records the class as the local server of the ProgID (in place of the registry's LocalServer32 key).
        /// </summary>
        protected static void RegasmRegisterLocalServer(Type type, string progId, string description)
        {
            ORiN2.CAO.Provider.ProviderRegistry.LocalServers[progId] = type;
        }

        protected static void RegasmUnregisterLocalServer(Type type)
        {
            var servers = ORiN2.CAO.Provider.ProviderRegistry.LocalServers;
            foreach (var progId in servers.Where(entry => entry.Value == type).Select(entry => entry.Key).ToList())
            {
                servers.Remove(progId);
            }
        }
    }

    public abstract class CaoManagedProvFileBase : CaoManagedProvFileHolderBase
    {
        public abstract int Attribute { get; }
        public abstract string Help { get; }
        public abstract object ID { get; set; }
        public abstract object DateCreated { get; }
        public abstract object DateLastAccessed { get; }
        public abstract object DateLastModified { get; }
        public abstract string Path { get; }
        public abstract int Size { get; }
        public abstract string Type { get; }
        public abstract object Value { get; set; }

        public abstract void Copy(string bstrName, string bstrOption);
        public abstract void Delete(string bstrOption);
        public abstract void Move(string bstrName, string bstrOption);
        public abstract string Run(string bstrOption);
        public abstract object get_FileNames(string bstrOption);
        public abstract object get_VariableNames(string bstrOption);
    }

    public abstract class CaoManagedProvVariableBase : CaoManagedProvBase
    {
        public abstract int Attribute { get; }
        public abstract string Help { get; }
        public abstract int Microsecond { get; }
        public abstract object Value { get; set; }
    }

    public abstract class CaoManagedProvCommandBase : CaoManagedProvBase
    {
        public abstract int Attribute { get; }
        public abstract string Help { get; }
        public abstract object ID { get; set; }
        public abstract object Parameters { get; set; }
        public abstract int State { get; }
        public abstract int Timeout { get; set; }

        public abstract void Cancel();
        public abstract object Execute(int lOption);
    }

    public abstract class CaoManagedProvExtensionBase : CaoManagedProvBase
    {
        public abstract int Attribute { get; }
        public abstract string Help { get; }
        public abstract object ID { get; set; }

        public abstract object get_VariableNames(string bstrOption);

        protected abstract object FinalExecute(string bstrCommand, object vntParam);
        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvTaskBase : CaoManagedProvBase
    {
        public abstract int Attribute { get; }
        public abstract string FileName { get; }
        public abstract string Help { get; }
        public abstract object ID { get; set; }

        public abstract void Delete(string bstrOption);
        public abstract void Start(int lMode, string bstrOption);
        public abstract void Stop(int lMode, string bstrOption);
        public abstract object get_VariableNames(string bstrOption);

        protected abstract object FinalExecute(string bstrCommand, object vntParam);
        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvRobotBase : CaoManagedProvBase
    {
        public abstract int Attribute { get; }
        public abstract string Help { get; }
        public abstract object ID { get; set; }

        public abstract void Accelerate(int lAxis, float fAccel, float fDecel);
        public abstract void Change(string bstrName);
        public abstract void Chuck(string bstrOption);
        public abstract void Drive(int lNo, float fMov, string bstrOpt);
        public abstract void GoHome();
        public abstract void Halt(string bstrOption);
        public abstract void Hold(string bstrOption);
        public abstract void Move(int lComp, object vntPose, string bstrOpt);
        public abstract void Rotate(object vntRotSuf, float fDeg, object vntPivot, string bstrOpt);
        public abstract void Speed(int lAxis, float fSpeed);
        public abstract void Unchuck(string bstrOption);
        public abstract void Unhold(string bstrOption);
        public abstract object get_VariableNames(string bstrOption);

        protected abstract object FinalExecute(string bstrCommand, object vntParam);
        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvMessageBase : CaoManagedProvBase
    {
        public abstract object DateTime { get; }
        public abstract string Description { get; }
        public abstract string Destination { get; }
        public abstract int Number { get; }
        public abstract string Source { get; }
        public abstract object Value { get; }

        public abstract void Clear();
        public abstract void Reply(object vntData);
    }
}
