// Stand-in for the studio's ad service (TGL.Advertisement.ADmanager): shows no ads.
namespace TGL.Advertisement
{
    public class ADmanager
    {
    }
}
