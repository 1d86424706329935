/*
 * JsonUtility target for the registration check reply; data holds nested JSON.
 */
using UnityEngine;

[System.Serializable]
public class ServerDataForMask
{
    public int id;
    public string data;
    public string created_at;
    public string updated_at;
}
