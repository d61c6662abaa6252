/*
 * Declares one parameterless operation, CloseApp, for an implementing class.
 */
using Xamarin.Forms;

namespace VelriTor
{
    public interface IAndroidMethods
    {
        void CloseApp();
    }
}
