using System.Security;
using System.Security.Cryptography;


namespace Zalleren.Net2.IOBoardInterface
{
    /// <summary>
    /// Provides the ability to export and import RSA keys into
    /// an persistant key store of the specified name.  This store
    /// is located as part of the users profile on the machine.
    /// </summary>
    public class StoreKey
    {
	    /// <summary>
	    /// Only declared here; none of the methods shown use it.
	    /// </summary>
	    public const string KS_LOCATION = "2ABD1B12-8A86-45fd-B9F9-419B0D0BD826";

	    /// <summary>
	    /// Create a new RSA key and export it to a key-storage
	    /// to the specified name.
	    /// </summary>
	    public static RSACryptoServiceProvider Create_SaveInContainer(string ContainerName)
	    {
		    CspParameters cspParams = new CspParameters();
		    cspParams.KeyContainerName = ContainerName;

		    // Opens the named container, or creates it with a new 2048-bit key if it does not
		    // exist yet.
		    return new RSACryptoServiceProvider(2048, cspParams);
	    }

	    /// <summary>
	    /// Retrieve a key from a key-container with the specified
	    /// name.
	    /// </summary>
	    public static RSACryptoServiceProvider GetKeyFromContainer(string ContainerName)
	    {
		    CspParameters cspParams = new CspParameters();
		    cspParams.KeyContainerName = ContainerName;

		    // Open the key container
		    return new RSACryptoServiceProvider(cspParams);
	    }

	    /// <summary>
	    /// Deletes/Destroys a key from a key-container with the specified
	    /// name.
	    /// </summary>
	    public static void DeleteKeyFromContainer(string ContainerName)
	    {
		    CspParameters cspParams = new CspParameters();
		    cspParams.KeyContainerName = ContainerName;

		    // Open the key container
		    // NOTE: the KeyContainerName must have the same case as the
		    // name used to save the key.
		    RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(cspParams);
		    // Turned off before Clear so that the key is removed from the container and not just
		    // released by this object.
		    rsa.PersistKeyInCsp = false;

		    // Delete the key entry in the container.
		    rsa.Clear();
	    }

    }
}
