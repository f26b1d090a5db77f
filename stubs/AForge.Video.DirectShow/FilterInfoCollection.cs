// Stand-in for FilterInfoCollection of AForge.Video.DirectShow, which no package registry serves.
// Its callers in 025 and 031 only count the cameras and read their names
// (FilterCategory.VideoInputDevice): it lists the camera and imaging devices Windows reports
// (WMI Win32_PnPEntity), and none where there are none or the machine cannot be asked.
using System;
using System.Collections;
using System.Management;

namespace AForge.Video.DirectShow
{
    public class FilterInfoCollection : CollectionBase
    {
        public FilterInfoCollection(Guid category)
        {
            try
            {
                CollectWindowsCameras();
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
    }
}
