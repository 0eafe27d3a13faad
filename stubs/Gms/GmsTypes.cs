// Stand-in declarations for Google Play services Java binding types named by src/Com/..., written for this project so
// the game builds without the Android bindings. Nothing in the game uses them at run time.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }

    public class PendingResult<R>
    {
    }

    public class GoogleApiClient
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
