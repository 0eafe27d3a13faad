// Stand-in declarations for Google Play Games plugin types named by src/GooglePlayGames/IClientImpl.cs, written for
// this project so the game builds without the plugin. Nothing in the game uses them at run time.
namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes
    {
    }

    public class PlayerStats
    {
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}

namespace GooglePlayGames
{
    public interface TokenClient
    {
    }
}
