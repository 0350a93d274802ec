/*
 * Shows and updates a loading text and sprite while AssetController loads assets. Both start
 * hidden and appear when a load starts. The text then follows AssetController's progress string
 * and switches to a localized completion string once loading is done.
 */
using UnityEngine;

//-------------------------------------------------------------------------------------------------
public class LoadingGUIController : MonoBehaviour {

    [SerializeField]
    private EasyFontTextMesh loadingText  = null;
    [SerializeField]
    public SpriteRenderer loadingTexture = null;

    void Awake ()
	{
        // A field left unassigned falls back to the first matching object found in the scene.
        if (loadingText == null)
        {
            loadingText = FindObjectOfType<EasyFontTextMesh>();
        }

        if (loadingTexture == null)
        {
            loadingTexture = FindObjectOfType<SpriteRenderer>();
        }

        if (loadingText != null)
        {
            loadingText.gameObject.SetActive(false);
        }

        if (loadingTexture != null)
        {
            loadingTexture.gameObject.SetActive(false);
        }

        // These handlers are removed again in OnDestroy, so the static events keep no reference to
        // a destroyed component.
        AssetController.OnAssetLoadStart += OnAssetLoadStart;
        AssetController.OnAssetLoaded += UpdateProgress;
    }

    void OnDestroy()
    {
        AssetController.OnAssetLoadStart -= OnAssetLoadStart;
        AssetController.OnAssetLoaded -= UpdateProgress;
    }

    private void OnAssetLoadStart()
    {
        if (loadingText != null)
        {
            loadingText.gameObject.SetActive(true);
        }

        if (loadingTexture != null)
        {
            loadingTexture.gameObject.SetActive(true);
        }
    }

    private void UpdateProgress()
    {
        if (loadingText != null)
        {
            // When the controller is neither loading nor completed, the text is left as it was.
            if (AssetController.IsLoadingNow)
            {
                loadingText.Text = AssetController.LoadingProgressString;
            }
            else if (AssetController.IsLoadingCompleted)
            {
                loadingText.Text = LocaleResources.GetStringByName("loading_completed_string");
            }
        }
    }

}
