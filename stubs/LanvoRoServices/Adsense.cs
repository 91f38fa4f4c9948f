// Stand-in for the maker's ad window (the ad service can't be had): it shows nothing.
namespace LanvoRo.WPF
{
    public class Adsense
    {
        /// <summary>Takes the ad's name and address and shows no ad.</summary>
        public Adsense(string name, string url)
        {
        }
    }
}
