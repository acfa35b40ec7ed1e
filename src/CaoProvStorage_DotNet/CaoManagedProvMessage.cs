/*
 * Holds one message's data: a number, a value, a timestamp and three strings. Every shorter
 * constructor passes its arguments on to the six-argument constructor, which is the only place the
 * fields are set. Arguments a caller leaves out become the current local time for the timestamp
 * and empty strings for the text fields. The read-only properties hand back the stored fields
 * unchanged, and Clear has no effect on them.
 */
using System;

using ORiN2;
using ORiN2.CAO.Provider.Types;
using ORiN2.CAO.Provider.Utility;
using ORiN2.CAO.Provider.Exception;
using ORiN2.ManagedCaoProvBase;

using System.Runtime.InteropServices;

using CaoProvGoogleCloudStorage.CloudStorage;


namespace GoogleCloudStorage
{

	[ComVisible(true)]
	[Guid("fa1bb694-381f-45e0-b480-b96c0dc046ba")]
	[ClassInterface(ClassInterfaceType.None)]
	[Serializable]
	public class CaoManagedProvMessage : CaoManagedProvMessageBase
	{

        private int _number;
        private object _value;
        private DateTime _datetime;
        private string _description;
        private string _source;
        private string _destination;

		/// <summary>
		/// The timestamp is taken from DateTime.Now when the message is built, not when it is read.
		/// For example, new CaoManagedProvMessage(5, x) gives Number 5, Value x, the construction
		/// time, and empty Description, Source and Destination.
		/// </summary>
		public CaoManagedProvMessage(int number, object value)
            : this(number, value, System.DateTime.Now, String.Empty, String.Empty, String.Empty)
		{ }

        public CaoManagedProvMessage(int number, object value, DateTime datetime)
            : this(number, value, datetime, String.Empty, String.Empty, String.Empty)
		{ }

        public CaoManagedProvMessage(int number, object value, DateTime datetime, string description)
            : this(number, value, datetime, description, String.Empty, String.Empty)
		{ }

        public CaoManagedProvMessage(int number, object value, DateTime datetime, string description, string source)
            : this(number, value, datetime, description, source, String.Empty)
		{ }

        /// <summary>
        /// The other constructors reach the fields only through this one, so a new field only needs
        /// assigning here plus a default in each shorter overload. Nothing is checked, so null
        /// strings or a null value are stored as passed.
        /// </summary>
        public CaoManagedProvMessage(int number, object value, DateTime datetime, string description, string source, string destination)
		{
            _number = number;
            _value = value;
            _datetime = datetime;
            _description = description;
            _source = source;
            _destination = destination;
		}

#region Clean up

        protected override void DisposeManagedObjects()
		{ }

        protected override void DisposeUnmanagedObjects()
		{ }

#endregion Clean up

		/// <summary>
		/// None of the fields change here, so a message keeps its data after Clear.
		/// </summary>
		public override void Clear()
		{ }

		public override void Reply(object vntData)
		{
            throw new NotImplementedException("The method or operation is not implemented.");
		}


        /// <summary>
        /// The base property is typed object, so the stored DateTime is returned boxed and callers
        /// must cast it back to DateTime.
        /// </summary>
        public override object DateTime
        {
            get { return _datetime; }
        }

        public override string Description
        {
            get { return _description; }
        }

        public override string Destination
        {
            get { return _destination; }
        }

        public override int Number
        {
            get { return _number; }
        }

        public override string Source
        {
            get { return _source; }
        }

        public override object Value
        {
            get { return _value; }
        }
    }
}
