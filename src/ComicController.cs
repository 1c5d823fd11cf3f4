/*
 * Shows a comic page by page in a UI Image, then starts the next level. FixedUpdate turns the page
 * on a timer or after a GoNext request and loads the sprite whenever the page number rises. It
 * shows a popup when a request lands on page 3 of comic 1 or 2, and calls StartNextLevel once the
 * page count is passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComicController : MonoBehaviour {

    int currentComicSeen;
    int currentComicPage = 1;
    int lastComicPage;
    float startingTime;
    public float timePerSegment;
    public GameObject infoPopup;
    bool nextRequested = false;
    float pageTimeTracker = 0f;
    bool comicComplete;
    // Use this for initialization
    public void Start () {
        startingTime = Time.time;
        currentComicSeen = Singleton<GameController>.Instance.CurrentComic();
        SetComicPage();
    }

    private void SetComicPage()
    {
        // Sprite names are the comic number, "_0" and the page, so comic 2 page 3 loads "2_03".
        Sprite img = Resources.Load<Sprite>(currentComicSeen + "_0" + currentComicPage);
        Image ui = GetComponent<Image>();
        ui.sprite = img;
    }

    /// <summary>
    /// Unlisted comic numbers give zero pages, so the next level starts on the first step.
    /// </summary>
    private int GetPagesCount(){
        int pages = 0;
        switch(currentComicSeen){
            case 0:
                pages = 13;
                break;
            case 1:
            case 2:
            case 3:
            case 4:
                pages = 3;
                break;
            case 5:
            case 6:
                pages = 4;
                break;
            default:
                break;
        }
        return pages;
    }

    public void GoNext() {
        nextRequested = true;
    }

    void FixedUpdate()
    {
        pageTimeTracker += Time.deltaTime;
        if (nextRequested)
        {
            // A request only turns the page if less than timePerSegment − 1 seconds have passed on
            // it. With 5 seconds, a tap at 2 s turns it, while a tap at 4.5 s is dropped and the
            // timer turns the page after 5 s.
            if (pageTimeTracker < timePerSegment -1)
            {
                pageTimeTracker = 0f;
                currentComicPage += 1;
            }
            nextRequested = false;
            if (currentComicPage == 3 && currentComicSeen == 1)
            {
                GameObject infoPopupInstance = Instantiate<GameObject>(infoPopup);
                infoPopupInstance.GetComponent<InfoPopupPanel>().SetText("New Throw Available\nPress and Hold on Gweep");
            }
            if (currentComicPage == 3 && currentComicSeen == 2)
            {
                GameObject infoPopupInstance = Instantiate<GameObject>(infoPopup);
                infoPopupInstance.GetComponent<InfoPopupPanel>().SetText("New Throw Available\nPress and Hold on Gweep");
            }
        }
        if(pageTimeTracker > timePerSegment)
        {
            pageTimeTracker = 0;
            currentComicPage += 1;
        }
        if(currentComicPage > lastComicPage)
        {           
            SetComicPage();
        }
        lastComicPage = currentComicPage;
        // comicComplete keeps StartNextLevel to one call while FixedUpdate keeps running.
        if (!comicComplete && currentComicPage > GetPagesCount())
        {
            comicComplete = true;
            Singleton<GameController>.Instance.StartNextLevel();
        }
    }
}
