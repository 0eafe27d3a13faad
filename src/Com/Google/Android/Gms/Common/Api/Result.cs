/*
 * Declares a result that reports its Status; ResultCallback accepts only this type.
 */
namespace Com.Google.Android.Gms.Common.Api
{
    public interface Result
    {
        Status getStatus();
    }
}
