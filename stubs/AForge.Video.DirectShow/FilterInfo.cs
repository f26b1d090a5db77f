// Stand-in (see FilterInfoCollection.cs): one device the machine reports, by name.
namespace AForge.Video.DirectShow
{
    public class FilterInfo
    {
        public FilterInfo(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
