using System;

namespace BelviVo
{
    /// <summary>
    /// The memory the program may use, as the diagnose log reports it.
    /// </summary>
    public class StorageAndMemory
    {
        static StorageAndMemory _instance;

        public static StorageAndMemory GetInstance()
        {
            return _instance = _instance ?? new StorageAndMemory();
        }

        /// <summary>
        /// The memory available to the program in MB.
        /// </summary>
        public string GetNetRamInMB()
        {
            return (GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)).ToString();
        }
    }
}
