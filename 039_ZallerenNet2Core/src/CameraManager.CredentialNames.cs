using System.Runtime.CompilerServices;

namespace Zalleren.Net2.Core
{
    /// <summary>
    /// The rest of CameraManager: its caller check and the names ViewCameraAuthentications reads.
    /// The registry names are not in the source: each is the constant's own name (the subkeys under
    /// the product's root, RegistryFunctions.GetRegistryKey). The records wrapper's name is not in
    /// the source either; the client (057's ViewCameraAuthentications) reads the records inside it.
    /// </summary>
    static public partial class CameraManager
    {
        private const string REG_SUB_KEY = @"\REG_SUB_KEY";
        private const string REG_SUB_KEY_AUXILIARY_DEVICE_CREDENTIALS = @"\REG_SUB_KEY_AUXILIARY_DEVICE_CREDENTIALS";
        private const string REG_DEFAULT_AUTH_CREDENTIALS_ENABLED_KEY = nameof(REG_DEFAULT_AUTH_CREDENTIALS_ENABLED_KEY);
        private const string REG_DEFAULT_AUTH_CREDENTIALS_IS_ENABLED_KEY = nameof(REG_DEFAULT_AUTH_CREDENTIALS_IS_ENABLED_KEY);
        private const string REG_DEFAULT_AUTH_CREDENTIALS_USERNAME_KEY = nameof(REG_DEFAULT_AUTH_CREDENTIALS_USERNAME_KEY);
        private const string REG_DEFAULT_AUTH_CREDENTIALS_PASSWORD_KEY = nameof(REG_DEFAULT_AUTH_CREDENTIALS_PASSWORD_KEY);
        private const string REG_AUXILIARY_DEVICE_CREDENTIALS_IS_ENABLED_KEY = nameof(REG_AUXILIARY_DEVICE_CREDENTIALS_IS_ENABLED_KEY);
        private const string RECORDS_OPEN_TAG = "<Records>";
        private const string RECORDS_CLOSE_TAG = "</Records>";

        /// <summary>Throws AuthenticationException unless the caller of the public method is signed with the product's key.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CallingAssemblyValidator()
        {
            CallerCheck.ValidateCallerOfPublicMethod();
        }
    }
}
