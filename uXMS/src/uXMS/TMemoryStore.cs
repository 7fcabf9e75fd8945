using System;
using System.IO;

namespace uXMS
{
    /// <summary>
    /// Class for Managing Memory based Store
    /// </summary>
    public class TMemoryStore : TDataStore
    {
        /// <summary>
        /// Create the Memory Stream
        /// </summary>
        public void CreateMemory()
        {
            Stream = new MemoryStream();
            SetCreate();
        }
        /// <summary>
        /// Initialize the Class
        /// </summary>
        public override void Initialize()
        {
            CreateMemory();
        }
    }
}
