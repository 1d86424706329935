using UnityEngine;

/// <summary>
/// contains simple static functions for readability and to let all the scripts use the same methods
/// </summary>
public static class PurchaseUtility
{
    /// <summary>
    /// user is already registered and we have received an id, can talk with backend server now
    /// </summary>
    /// <returns></returns>
    public static bool IsUserRegistered()
    {
        string mask = GetUserMaskID();
        string num = GetPhoneNumber();
        string reg = PlayerPrefs.GetString("reg", string.Empty);

        bool res = false;

        // Registration needs a mask ID, a phone number and the reg flag equal to exactly "yes". If
        // any is missing, the result is false.
        if (!string.IsNullOrEmpty(mask)
            && !string.IsNullOrEmpty(num)
            && !string.IsNullOrEmpty(reg)
            && reg == "yes"
            )
        {
            res = true;
        }

        return res;
    }

    //this is the encrypt mask id given by robi
    public static string GetUserMaskID()
    {
        return PlayerPrefs.GetString("maskID", string.Empty);
    }

    public static string GetPhoneNumber()
    {
        return PlayerPrefs.GetString("mobNum", string.Empty);
    }

    //user hasn't submitted his number yet
    public static bool HasUserValidNumber()
    {
        // This reads the same key as GetPhoneNumber. An empty saved number counts as no number.
        string mobNum = PlayerPrefs.GetString("mobNum", string.Empty);
        if (string.IsNullOrEmpty(mobNum))
        {
            return false;
        }

        return true;
    }

    public static void SaveMobileNumber(string mobNum)
    {
        PlayerPrefs.SetString("mobNum", mobNum);
    }

    public static void SaveUserMaskID(string maskID)
    {
        PlayerPrefs.SetString("maskID", maskID);
    }

    public static void MakeRegistered()
    {
        PlayerPrefs.SetString("reg", "yes");
    }

    public static bool IsProductAcquired(string prodID)
    {
        // The product ID itself is the PlayerPrefs key, so IDs must not clash with mobNum, maskID
        // or reg.
        if (PlayerPrefs.HasKey(prodID))
        {
            if (PlayerPrefs.GetString(prodID, string.Empty) == "acquired")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    public static void SetProductAsAcquired(string prodID)
    {
        // Any other value stored under this key reads as not acquired.
        PlayerPrefs.SetString(prodID, "acquired");
    }
}
