/*
 * Identifies this machine by its system drive: the volume GUID of the Windows system drive, or
 * the machine id where the volume API is absent (Mono on Linux). It is the SQLite password of the
 * user files and the machine key of a licence.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Privizo.Client.Hardware
{
    public static class HardDiskDrive
    {
        public static string DriveGUID
        {
            get
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    var root = Path.GetPathRoot(Environment.SystemDirectory);
                    var volumeName = new StringBuilder(64);
                    if (GetVolumeNameForVolumeMountPoint(root, volumeName, (uint)volumeName.Capacity))
                    {
                        // \\?\Volume{xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}\
                        var text = volumeName.ToString();
                        var start = text.IndexOf('{');
                        return text.Substring(start + 1, text.IndexOf('}') - start - 1);
                    }
                }

                return Guid.Parse(File.ReadAllText("/etc/machine-id").Trim()).ToString();
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetVolumeNameForVolumeMountPoint(string volumeMountPoint, StringBuilder volumeName, uint bufferLength);
    }
}
