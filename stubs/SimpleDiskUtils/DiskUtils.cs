// Stand-in for the SimpleDiskUtils plug-in (SimpleDiskUtils.DiskUtils), which cannot be had here: the real free space,
// in megabytes, of the drive that holds Application.persistentDataPath, read through System.IO.DriveInfo.
using System.IO;
using UnityEngine;

namespace SimpleDiskUtils
{
    public static class DiskUtils
    {
        /// <summary>Free megabytes; isExternalStorage picks the SD card on Android, and there is one drive here.</summary>
        public static int CheckAvailableSpace(bool isExternalStorage = true)
        {
            var drive = new DriveInfo(Path.GetFullPath(Application.persistentDataPath));
            var megabytes = drive.AvailableFreeSpace / (1024L * 1024L);
            return megabytes > int.MaxValue ? int.MaxValue : (int)megabytes;
        }
    }
}
