// Stand-in for DENSO's ORiN2 SDK: where Windows keeps a provider's ProgID and LocalServer32 entry in the registry,
// this table keeps them for the process, so that a caller can read what is registered. It is not DENSO's library.
using System;
using System.Collections.Generic;

namespace ORiN2.CAO.Provider
{
    public static class ProviderRegistry
    {
        /// <summary>
        /// ProgID -> the class registered as its local server.
        /// </summary>
        public static readonly Dictionary<string, Type> LocalServers = new Dictionary<string, Type>();
    }
}
