using System;
using System.IO;

namespace uXMS
{
    /// <summary>
    /// Class for managing File base Store
    /// </summary>
    public class TFileStore : TDataStore
    {
        /// <summary>
        /// Initialize the Class
        /// </summary>
        public override void Initialize()
        {

        }
        /// <summary>
        /// Create new File Store
        /// </summary>
        public void CreateFile(String Filename, FileMode Mode)
        {
            try
            {
                if (Active)
                {
                    FreeStream();
                }
                if (Mode== FileMode.Create)
                {
                    if (File.Exists(Filename))
                    {
                        File.Delete(Filename);
                    }
                }
                Stream = new FileStream(Filename, Mode);
                Active = true;
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
