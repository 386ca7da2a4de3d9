/*
 * Copies the state of another loading screen onto this object's own UI. That screen's background,
 * tips, map name and any-key objects are referenced as InterfaceObjects. Awake caches the child
 * widgets by position, and Start sets the background sprite once from the image bank. While the
 * referenced background is active, Update copies its texts and the load progress every frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenMimics : MonoBehaviour
{
    [SerializeField] private InterfaceObject oldBackground;
    [SerializeField] private InterfaceObject oldTips;
    [SerializeField] private InterfaceObject oldMapName;
    [SerializeField] private LoadingScreen loadingScreen;
    [SerializeField] private InterfaceObject oldAnyKey;

    private GameObject myAnyKey;

    private TextMeshProUGUI tipsText, mapNameText;

    private Image myBackGround;
    private Image myLoadingBar;

    private void Awake()
    {
        // Children are looked up by index, so the hierarchy order must be background, map name,
        // tips, any-key prompt, then a bar container whose first child is the fill image.
        myBackGround = transform.GetChild(0).GetComponent<Image>();
        mapNameText = transform.GetChild(1).GetComponent<TextMeshProUGUI>();
        tipsText = transform.GetChild(2).GetComponent<TextMeshProUGUI>();
        myAnyKey = transform.GetChild(3).gameObject;
        myLoadingBar = transform.GetChild(4).GetChild(0).GetComponent<Image>();
    }

    void Start()
    {
        myBackGround.sprite = IconPictureReferenceBank.Instance.GetImage(oldBackground.SpriteName);
        UnitSelection.ResetLists();
    }

    void Update()
    {
        if (oldBackground.gameObject.activeInHierarchy == true)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }
            myAnyKey.SetActive(false);

            mapNameText.text = oldMapName.Text;
            if (loadingScreen.LoadingOperation != null)
            {
                myLoadingBar.fillAmount = loadingScreen.LoadingOperation.progress;
                // At 0.85 progress or more the bar is forced full and the prompt appears; at
                // progress 0.6 the bar is 60% full and the prompt stays hidden.
                if (loadingScreen.LoadingOperation.progress >= 0.85f)
                {
                    myLoadingBar.fillAmount = 1;
                    myAnyKey.SetActive(true);
                }
            }
            tipsText.text = oldTips.Text;
        }
    }
}
