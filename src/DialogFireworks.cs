/*
 * Plays a fireworks effect through a dedicated camera rendered into a RawImage. Show enables every
 * part and plays the main particle system with a sound; Update hides everything once that system
 * stops, and Start hides it initially.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogFireworks : MonoBehaviour
{
    public static DialogFireworks Instance;

    [SerializeField]
    private RawImage RawImage;
    [SerializeField]
    private ParticleSystem Fireworks;
    [SerializeField]
    private ParticleSystem FireworksC;
    [SerializeField]
    private Camera CameraForFireworks;
    private bool IsShow;

    private void Start()
    {
        Instance = this;

        Hide();
    }

    private void Update()
    {
        // Only the main system is polled; the second one is hidden along with it.
        if (IsShow && !Fireworks.isPlaying)
        {
            Hide();
        }
    }

    public void Show()
    {
        this.IsShow = true;
        RawImage.gameObject.SetActive(true);
        CameraForFireworks.gameObject.SetActive(true);
        Fireworks.gameObject.SetActive(true);
        FireworksC.gameObject.SetActive(true);
        Fireworks.Play();

        SoundManager.Instance.PlaySe("SE_GOTITEM1");
    }

    public void Hide()
    {
        this.IsShow = false;
        RawImage.gameObject.SetActive(false);
        CameraForFireworks.gameObject.SetActive(false);
        // Stopping before deactivating leaves the system not playing, so Update does not call Hide
        // again.
        Fireworks.Stop();
        FireworksC.gameObject.SetActive(false);
        Fireworks.gameObject.SetActive(false);
    }
}
