/// <summary>
/// The licence state: whether the game is unlocked, the subscription's expiry and the game coins, the
/// licence servers' addresses, and the key that belongs to an email and a product.
/// </summary>
[System.Serializable]
public class GUIAbout : UnityEngine.MonoBehaviour
{
    [System.NonSerialized]
    public static bool unlocked;
    [System.NonSerialized]
    public static string expiration;
    [System.NonSerialized]
    public static int koins;
    [System.NonSerialized]
    public static bool coincharged;
    [System.NonSerialized]
    public static string thesaddress = "http://www.quabetix.example/ColorSudoku/license/subscription.php";
    [System.NonSerialized]
    public static string thepaddress = "http://www.quabetix.example/ColorSudoku/license/payperplay.php";
    [System.NonSerialized]
    public static string themaddress = "http://www.quabetix.example/ColorSudoku/license/machine.php";

    // The key of an email for a product ("Subscription", "PayPerPlay" or "Color"): the first ten
    // bytes of the SHA-256 of both, in five groups of four hex digits.
    public static string generatePassword(string email, string product)
    {
        byte[] hash = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(email.Trim().ToLowerInvariant() + "|" + product));
        string hex = System.Convert.ToHexString(hash, 0, 10);
        string key = hex.Substring(0, 4);
        for (int i = 4; i < hex.Length; i += 4)
        {
            key = key + "-" + hex.Substring(i, 4);
        }
        return key;
    }

    // The address of this machine's first network card that has one, as the licence servers keep it.
    public static string getMacAddress()
    {
        foreach (System.Net.NetworkInformation.NetworkInterface card in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
        {
            string address = card.GetPhysicalAddress().ToString();
            if (card.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback && address != System.String.Empty)
            {
                return address;
            }
        }
        return System.String.Empty;
    }
}
