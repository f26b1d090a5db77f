// Stand-in (see FilterInfoCollection.cs): one device the machine reports, by name and moniker.
namespace AForge.Video.DirectShow
{
    public class FilterInfo
    {
        public FilterInfo(string name, string monikerString)
        {
            Name = name;
            MonikerString = monikerString;
        }

        public string Name { get; private set; }

        public string MonikerString { get; private set; }
    }
}
