/*
 * Deactivates its own GameObject lifeTime seconds after each time it is enabled.
 */
using UnityEngine;

public class SelfHideAfterEnable : MonoBehaviour
{
    [SerializeField]
    private float lifeTime = 1.4f;

    private void OnEnable()
    {
        this.Invoke("HideSelf", lifeTime);
    }
    
    private void HideSelf()
    {
        this.gameObject.SetActive(false);
    }
}
