using System;
using System.IO;

namespace CaoProvGoogleCloudStorage.CloudStorage
{
    internal static class Common
    {
        /// <summary>
        /// Convert a parameter given by the CAO engine into T.
        /// </summary>
        public static T ConvertObjectToT<T>(object value)
        {
            // Null fails this test; ChangeType then gives null for a reference T, and for a value
            // type it throws, which is wrapped below.
            if (value is T)
                return (T)value;
            try
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }
            catch (Exception ex)
            {
                // The failing value itself goes into the message, and the conversion error is kept
                // as InnerException.
                throw new ArgumentException(string.Format("Wrong argument specification. Parameter Name={0}", value), ex);
            }
        }

        /// <summary>
        /// Throw when the path can't be a file path of the host.
        /// </summary>
        public static void AssertInvalidPath(string path)
        {
            if (WindowsPath.ContainInvalidChar(path))
                throw new IOException("Invalid file path is specified.");
        }
    }
}
