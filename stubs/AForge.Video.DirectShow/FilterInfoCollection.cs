// Stand-in for FilterInfoCollection of AForge.Video.DirectShow, which no package registry serves.
// Written from its callers in 025 and 031, which only count the cameras and read their names
// (FilterCategory.VideoInputDevice): it lists the cameras the machine reports — on Windows the
// camera and imaging devices Windows lists (WMI Win32_PnPEntity), on Linux the video4linux
// devices — and none where there are none or the machine cannot be asked.
using System;
using System.Collections;
using System.IO;
using System.Management;

namespace AForge.Video.DirectShow
{
    public class FilterInfoCollection : CollectionBase
    {
        public FilterInfoCollection(Guid category)
        {
            if (category != FilterCategory.VideoInputDevice)
                return;
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    CollectWindowsCameras();
                else
                    CollectLinuxCameras();
            }
            catch (Exception)
            {
                // A machine that cannot be asked has no camera to offer.
            }
        }

        public FilterInfo this[int index]
        {
            get { return (FilterInfo)InnerList[index]; }
        }

        private void CollectWindowsCameras()
        {
            using (var searcher = new ManagementObjectSearcher(
                "SELECT Name FROM Win32_PnPEntity WHERE PNPClass = 'Camera' OR PNPClass = 'Image'"))
            {
                foreach (ManagementBaseObject device in searcher.Get())
                    InnerList.Add(new FilterInfo((string)device["Name"]));
            }
        }

        private void CollectLinuxCameras()
        {
            const string root = "/sys/class/video4linux";
            if (!Directory.Exists(root))
                return;
            foreach (string dir in Directory.GetDirectories(root))
            {
                string nameFile = Path.Combine(dir, "name");
                string name = File.Exists(nameFile) ? File.ReadAllText(nameFile).Trim() : Path.GetFileName(dir);
                InnerList.Add(new FilterInfo(name));
            }
        }
    }
}
