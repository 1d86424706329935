/*
 * Runs the store's SMS registration and purchase flow. MobileNumber_Yes saves the number and
 * builds the SMS text, SMS_Send opens the SMS composer and arms polling, and Update then starts
 * RegistrationChecker coroutines until a reply yields a mask ID or the attempt limit passes.
 * TryBuyProduct checks registration and ownership, BuyProduct posts a JSON request, and the reply
 * text picks the notification and whether PurchaseUtility stores the product as acquired. Each
 * public method first resets the panels with StoreUI_SetDefault.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreControl : MonoBehaviour
{
    [SerializeField]
    private string registrationCheckURL = "http://203.0.113.10/sms";

    [SerializeField]
    private string buyUrl = "http://203.0.113.10/payment";
    
    [SerializeField]
    private GameObject registerInit = null;
    
    [SerializeField]
    private GameObject registerAfterwards = null;
    
    [SerializeField]
    private GameObject givePhoneNumber = null;
    
    [SerializeField]
    private GameObject smsWindow = null;
    
    [SerializeField]
    private GameObject registering = null;
    
    [SerializeField]
    private GameObject notification = null;

    [SerializeField]
    private GameObject areYouSure = null;

    [SerializeField]
    private GameObject loader = null;

    [SerializeField]
    private GameObject[] allObjHideAtStart = null;

    [SerializeField]
    private GameObject[] allObjShowAtStart = null;

    [SerializeField]
    private InputField mobNumInput = null;

    [SerializeField]
    private Text notificationTXT = null;

    [SerializeField]
    private Text dynamicSMS_TXT = null;

    [SerializeField]
    private GameObject tick1 = null;

    [SerializeField]
    private GameObject tick2 = null;

    [SerializeField]
    private GameObject tick3 = null;

    /// <summary>
    /// Set only by MobileNumber_Yes; while it is null, SMS_Send opens no SMS composer but still
    /// starts polling.
    /// </summary>
    private string smsText = null;

    /// <summary>
    /// Seconds since the last poll finished; reset to zero on each poll and by SMS_Send.
    /// </summary>
    private float checkTimer = 0;
    
    public float checkInterval = 0.4f;
    
    public bool IsItMainMenu = false;

    /// <summary>
    /// Completed checks since polling began. Once it exceeds regCheckCountMax polling stops, so
    /// with the default of 4 the fifth failed check ends it.
    /// </summary>
    private int regCheckCount = 0;
    public int regCheckCountMax = 4;
    /// <summary>
    /// False while a check is in flight, so Update never starts a second coroutine before the
    /// callback re-arms it.
    /// </summary>
    private bool willRunTimer = false;
    /// <summary>
    /// Set by focus and pause events and by the purchase flow; while it is true, Update skips
    /// polling entirely.
    /// </summary>
    private bool isGamePaused = false;

    //the mask we retrieve from server with our number
    private string userRegCheckTXT = string.Empty;

    //the actual data returned from server that has only the robi mask
    private string dataOnlyRobiMask = string.Empty;

    //last reply from robi as being json-ified
    private ServerDataForMask maskData;
    /// <summary>
    /// Parsed from maskData.data; a non-null result counts as a successful registration.
    /// </summary>
    private RobiSMSResponse smsResponse;

    /// <summary>
    /// Set by TryBuyProduct; SendBuyCommandServer uses it both in the request body and when
    /// handling the reply.
    /// </summary>
    private string selectedProdID = string.Empty;

    /// <summary>
    /// Rebuilt on every purchase, so any value set in the inspector is overwritten before use.
    /// </summary>
    [SerializeField]
    [Multiline]
    private string buyReq = string.Empty;

    private void OnEnable()
    {
        // Hiding registering also stops any polling, since Update only polls while that panel is
        // active.
        StoreUI_SetDefault();
        registering.SetActive(false);

        // Only the main-menu instance prompts unregistered users and shows ownership ticks for
        // special1 to special3.
        if (IsItMainMenu)
        {
            if (!PurchaseUtility.IsUserRegistered())
            {
                registerInit.SetActive(true);
            }

            // The ticks are optional; all three must be assigned, otherwise none is touched.
            if (tick1 != null && tick2 != null && tick3 != null)
            {
                tick1.SetActive(false);
                tick2.SetActive(false);
                tick3.SetActive(false);

                if (PurchaseUtility.IsUserRegistered())
                {
                    if (PurchaseUtility.IsProductAcquired("special1"))
                    {
                        tick1.SetActive(true);
                    }

                    if (PurchaseUtility.IsProductAcquired("special2"))
                    {
                        tick2.SetActive(true);
                    }

                    if (PurchaseUtility.IsProductAcquired("special3"))
                    {
                        tick3.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// shows the default UI(basically all of them)
    /// </summary>
    private void StoreUI_SetDefault()
    {
        // Objects are shown first and then hidden, so an object listed in both arrays ends up
        // hidden.
        foreach (GameObject obj in allObjShowAtStart)
        {
            obj.SetActive(true);
        }

        foreach (GameObject obj in allObjHideAtStart)
        {
            obj.SetActive(false);
        }
    }

    public void Register_Yes()
    {
        StoreUI_SetDefault();
        // A number that is already saved skips the entry step and goes straight to the SMS window.
        if (PurchaseUtility.HasUserValidNumber())
        {
            smsWindow.SetActive(true);
        }
        else
        {
            givePhoneNumber.SetActive(true);
        }
    }

    public void Register_No()
    {
        StoreUI_SetDefault();
    }

    public void MobileNumber_Yes()
    {
        // Stores the raw field text; an empty field stores an empty string, which
        // HasUserValidNumber then treats as no number.
        PurchaseUtility.SaveMobileNumber(mobNumInput.text);
        StoreUI_SetDefault();
        smsWindow.SetActive(true);
        dynamicSMS_TXT.text = smsText = "fenlalia " + PurchaseUtility.GetPhoneNumber();
    }

    public void MobileNumber_No()
    {
        StoreUI_SetDefault();
    }

    public void SMS_Send()
    {
        StoreUI_SetDefault();
        registering.SetActive(true);

        //reset the counter
        regCheckCount = 0;

        //reset the check timer
        checkTimer = 0;

        // Together with the registering panel shown above, this lets Update start a check after
        // checkInterval seconds.
        willRunTimer = true;

        if (Application.platform != RuntimePlatform.WindowsEditor)
        {
            if (!string.IsNullOrEmpty(smsText))
            {
                // The SMS text is URL-escaped into the body of an sms: URI, and OpenURL hands it
                // to the device's messaging app.
                string uri = "sms:" + "21213" + "?body=" + WWW.EscapeURL(smsText);
                Application.OpenURL(uri);
            }
        }
    }

    public void SMS_DontSend()
    {
        StoreUI_SetDefault();
    }

    public void ReEnterMobileNumber()
    {
        StoreUI_SetDefault();
        givePhoneNumber.SetActive(true);
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // Losing focus pauses polling and regaining focus resumes it; OnApplicationPause writes
        // the same flag, so the latest event wins.
        isGamePaused = !hasFocus;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        isGamePaused = pauseStatus;
    }

    private void Update()
    {
        if (isGamePaused)
        {
            return;
        }

        //when waiting for registration status check and no result is achieved....
        if (registering.activeInHierarchy && willRunTimer)
        {
            checkTimer += Time.deltaTime;
            if (checkTimer > checkInterval)
            {
                checkTimer = 0;
                // Disarmed until the callback runs, so only one RegistrationChecker is active at a
                // time.
                willRunTimer = false;

                CheckForRegistration(
                    (bool success, string maskID) =>
                    {
                        regCheckCount++;//a check has been done
                        willRunTimer = true;//again run the timer
                        // On success the mask ID is saved and the user is marked registered;
                        // hiding registering stops further polls.
                        if (success)
                        {
                            PurchaseUtility.SaveUserMaskID(maskID);
                            PurchaseUtility.MakeRegistered();
                            registering.SetActive(false);
                            regCheckCount = 0;
                            notification.SetActive(true);
                            notificationTXT.text = "Registration Successful!";
                        }

                        // Reached by failures, because after a success the count was just reset.
                        // With a max of 4, the fifth failed check shows the failure notice.
                        if (regCheckCount > regCheckCountMax)
                        {
                            regCheckCount = 0;
                            registering.SetActive(false);
                            if (!success)
                            {
                                notification.SetActive(true);
                                notificationTXT.text = "Registration Failed!";
                            }
                        }
                    }
                );
            }
        }
    }

    private void CheckForRegistration(System.Action<bool, string> OnCheckSMS)
    {
        Debug.LogWarning("ekhane");
        
        StartCoroutine(RegistrationChecker(OnCheckSMS));
    }

    //ping to the server with mobile number and ask if there is any inbox message
    private IEnumerator RegistrationChecker(System.Action<bool, string> OnCheckSMS)
    {
        // Every branch below ends by calling OnCheckSMS, which re-arms the timer; without a saved
        // number the call reports failure at once.
        if (PurchaseUtility.HasUserValidNumber())
        {
            // The phone number is appended as a path segment; for example, number 0123 gives
            // registrationCheckURL followed by /0123.
            string url = registrationCheckURL + "/" + PurchaseUtility.GetPhoneNumber();
            WWW www = new WWW(url);
            yield return www;

            //we have got response from the server
            if (www.error == null)
            {
                userRegCheckTXT = www.text;

                //replace unwanted data into expected json format
                userRegCheckTXT = userRegCheckTXT.Replace("'", "\"");

                // The data field of the outer object holds a second JSON document, which is parsed
                // again below.
                maskData = JsonUtility.FromJson<ServerDataForMask>(userRegCheckTXT);
                if (maskData != null)
                {
                    //got the actual data only, using mask
                    dataOnlyRobiMask = maskData.data;

                    //now again json shake
                    smsResponse = JsonUtility.FromJson<RobiSMSResponse>(dataOnlyRobiMask);

                    //if found any message, event is success!!
                    if (smsResponse != null)
                    {
                        //our encrypt mask id
                        string maskID = smsResponse.sourceAddress;

                        //done, call the subscriber
                        OnCheckSMS(true, maskID);
                    }
                    else
                    {
                        OnCheckSMS(false, string.Empty);
                    }
                }
                else
                {
                    OnCheckSMS(false, string.Empty);
                }
            }
            else
            {
                OnCheckSMS(false, string.Empty);
            }
        }
        else
        {
            OnCheckSMS(false, string.Empty);
        }        
    }

    /// <summary>
    /// Pauses the game first. IDs containing life are consumables: they skip the ownership check
    /// and are never stored as acquired. An unregistered user gets the registerAfterwards panel
    /// instead.
    /// </summary>
    public void TryBuyProduct(string prodID)
    {
        if (GameManager.instance != null)
        {
            GameManager.instance.isGamePaused = true;
        }
        
        selectedProdID = prodID;
        StoreUI_SetDefault();

        if (PurchaseUtility.IsUserRegistered())
        {
            if (!selectedProdID.Contains("life"))
            {
                // An owned non-consumable is refused here, and the game is unpaused again because
                // no dialog follows.
                if (PurchaseUtility.IsProductAcquired(selectedProdID))
                {
                    notification.SetActive(true);
                    notificationTXT.text = "This product has already been acquired!";
                    if (GameManager.instance != null)
                    {
                        GameManager.instance.isGamePaused = false;
                    }
                }
                else
                {
                    // Pausing also freezes registration polling while the confirmation panel waits
                    // for BuyProduct or DoNoBuy.
                    isGamePaused = true;
                    areYouSure.SetActive(true);
                }
            }
            else
            {
                isGamePaused = true;
                areYouSure.SetActive(true);
            }
        }
        else
        {
            registerAfterwards.SetActive(true);
        }
    }

    /// <summary>
    /// Cancel path: clears both pause flags that TryBuyProduct set.
    /// </summary>
    public void DoNoBuy()
    {
        StoreUI_SetDefault();
        isGamePaused = false;
        if (GameManager.instance != null)
        {
            GameManager.instance.isGamePaused = false;
        }
    }

    public void BuyProduct()
    {
        StoreUI_SetDefault();
        loader.SetActive(true);
        StartCoroutine(SendBuyCommandServer());
    }

    private IEnumerator SendBuyCommandServer()
    {
        // Written with single quotes, which are turned into double quotes below. Example: mask abc
        // and product special1 give
        // {"sourceAddress":"abc","amount":"0.11","product_id":"special1"}.
        buyReq = "{\r\n"
            + "'sourceAddress':'" + PurchaseUtility.GetUserMaskID() + "',\r\n"
            + "'amount':'0.11',\r\n"
            + "'product_id':'" + selectedProdID + "'\r\n"
            + "}";

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");

        buyReq = buyReq.Replace("'", "\"");
        var postData = System.Text.Encoding.UTF8.GetBytes(buyReq);

        // Passing post data makes WWW send a POST with these headers.
        WWW www = new WWW(buyUrl, postData, headers);
        yield return www;

        if (www.error == null)
        {
            Debug.Log("success post!");
        }
        else
        {
            Debug.Log("error hoise: " + www.error + " on url: " + buyUrl + " content: " + www.text);
        }

        isGamePaused = false;
        if (GameManager.instance != null)
        {
            GameManager.instance.isGamePaused = false;
        }
        loader.SetActive(false);
        notification.SetActive(true);

        string returnText = www.text;

        //purchase success
        if (www.error == null)
        {
            // The reply is matched by substring, and success is tested first, so a reply
            // containing both words counts as success.
            if (returnText.Contains("success"))
            {
                notificationTXT.text = "Purchase Success!";
                // Consumables add 20 health and refresh the bars, but only when a GameManager
                // instance exists.
                if (selectedProdID.Contains("life"))
                {
                    if (GameManager.instance != null)
                    {
                        GameManager.instance.RaiseHealth(20);
                        GameManager.instance.UpdateLifeBars();
                    }
                }
                else
                {
                    PurchaseUtility.SetProductAsAcquired(selectedProdID);
                }
            }
            else if (returnText.Contains("already"))
            {
                notificationTXT.text = "Already Purchased!";
                // The server reports an earlier purchase, so a non-consumable is recorded locally
                // and its tick shows the next time the store opens.
                if (!selectedProdID.Contains("life"))
                {
                    PurchaseUtility.SetProductAsAcquired(selectedProdID);
                }
            }
            else
            {
                notificationTXT.text = "Purchase Failed!";
            }
        }
        else
        {
            notificationTXT.text = "Purchase Failed!";
        }
    }
}
