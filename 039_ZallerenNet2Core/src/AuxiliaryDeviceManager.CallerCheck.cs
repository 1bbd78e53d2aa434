using System.Runtime.CompilerServices;

namespace Zalleren.Net2.Core
{
    static public partial class AuxiliaryDeviceManager
    {
        /// <summary>Throws AuthenticationException unless the caller of the public method is signed with the product's key.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CallingAssemblyValidator()
        {
            CallerCheck.ValidateCallerOfPublicMethod();
        }
    }
}
