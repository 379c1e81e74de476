/*
 * Process-wide static settings: every field is public, mutable and shared by all callers. Each
 * starts at zero or an empty string, except the service address and ping host, which fall back to
 * fixed values when their environment variables are unset.
 */
namespace syvonix
{
    public class globalClass
    {
        public static int parentID = 0;
        public static string email = "";
        public static string password = "";
        public static int accountID = 0;
        public static int userID = 0;
        public static double speedKPH = 0;
        public static int assetGroupID = 0;
        public static int assetID = 0;
        public static string apiKey="";
        public static string userName = "";
        public static string password1 = "";
        public static string hostName = "";
        public static string mySqlpassword = "";
        public static string path = "";
        // The tracking service and the host pinged to check the network, read once from the environment.
        public static string apiUrl = System.Environment.GetEnvironmentVariable("SYVONIX_API_URL") ?? "https://api.tracking.example/apiKeyfunctions.php";
        public static string pingHost = System.Environment.GetEnvironmentVariable("SYVONIX_PING_HOST") ?? "8.8.8.8";
    }
}
