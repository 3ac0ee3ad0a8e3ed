/*
 * Drives the game's interface from one component whose instance is published in the static control
 * field when Start runs. Pop-ups open in a fixed order: ExitPopUp closes everything and re-enables
 * buttons, CameraZoom(false) zooms out and disables them again, and only then is the target pop-up
 * animated in. The three buff buttons set TouchManager flags and hide timer labels, then swap the
 * bottom buttons after a short delay; ExitBuffButton undoes all three buffs together. Finishing a
 * level credits the collected gems, waits for the progress bar, opens the level-passed pop-up and
 * reveals stars one at a time. collectedStar and collectedGem hold the level's running totals;
 * SetStar and SetGem draw them as star icons and copies of the mini-gem template.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using TMPro;

/// <summary>
/// Other scripts reach this component through the static control field, which Start assigns, so a
/// call made through it before Start has run finds it null.
/// </summary>
public class UIControl : MonoBehaviour
{
    /// <summary>
    /// Each pop-up carries a SelfAnimation, and ExitPopUp always animates all four of them closed
    /// before anything else opens.
    /// </summary>
    [SerializeField]
    private GameObject storePopUp, tradePopUp, pausePopUp, levelPassedPopUp;
    public GameObject stageList, mainMenu;
    [SerializeField]
    private GameObject soundOnButton, soundOffButton;

    /// <summary>
    /// miniGem is a template that CreateMiniGem clones once per collected gem; Start records its
    /// anchored position as the origin of the row.
    /// </summary>
    [SerializeField]
    private GameObject star_1, star_2, star_3, miniGem, gemButtonText, inLevelNoText;
    [SerializeField]
    private Button gemButton, pauseButton, tunnelButton, speedButton, roadButton, resetButton, exitBuffButton, backButton, stageGemButton, levelNoButton;
    [SerializeField]
    private GameObject passedStar_1, passedStar_2, passedStar_3, motivationText, levelNoHeaderTxt, levelNoHeaderShadowTxt;
    [SerializeField]
    private Text buffTunnelAmount, buffSpeedAmount, buffTileAmount, inLevelGemAmount, levelGemAmount, storeGemAmount, itemGemAmount, collectedGemAmount,
        totalStarAmount;
    [SerializeField]
    private Button getTunnelButton, getSpeedButton, getTileButton, levelAdsButton, storeAdsButton;
    [SerializeField]
    private GameObject bottomMenu;
    /// <summary>
    /// The current level's running totals, changed through SetStar and SetGem and zeroed by
    /// ClearGemsAndStars.
    /// </summary>
    [HideInInspector]
    public int collectedStar, collectedGem;
    /// <summary>
    /// canBeShrinked is true only for the duration of one ExitPopUp call inside OpenStorePopUp, and
    /// backButtonIsPressed only during the one inside BackButton. buffPressed is written by
    /// InvokeBottom.
    /// </summary>
    private bool canBeShrinked, backButtonIsPressed, buffPressed;
    /// <summary>
    /// Anchored position of the mini-gem template; clone i is placed at (mgX + i * 50, mgY).
    /// </summary>
    private float mgX, mgY;
    private bool canBeExpanded = true;//if it is true, main menu or stage menu can be expanded
    public static UIControl control;
    private List<GameObject> miniGemList = new List<GameObject>();//List of gems being collected
    /// <summary>
    /// UpdateBuffButtonStates compares the saved gem total with this price: with 9 gems the three
    /// buy buttons are disabled, with 10 they are enabled.
    /// </summary>
    private int gemPurchaseAmount = 10;//The amount gem user is going to buy with his/her own gems. If price is changed, it should be changed too
    public Text gem20Price, gem100Price, gem400Price;
    /// <summary>
    /// Separate accumulators fed by CalculateStar and CalculateGem; they are not used for display
    /// here and are zeroed in ClearGemsAndStars.
    /// </summary>
    public int calcStar, calcGem;

    /// <summary>
    /// Read-only view of buffPressed, which is true from 0.2 s after a buff button is accepted
    /// until 0.2 s after ExitBuffButton runs.
    /// </summary>
    public bool GetBuffPressed
    {
        get
        {
            return buffPressed;
        }
    }
    /// <summary>
    /// Both ad buttons always share the same state, and it is re-read whenever the store, the trade
    /// buttons or the level-passed pop-up are refreshed.
    /// </summary>
    public void UpdateAdsIns() //Change buffAdsButton and currencyAdsButton state if reward based video is loaded
    {
        if (AdsManager.manager.rewardBasedVideo.IsLoaded())
        {
            levelAdsButton.interactable = true;
            storeAdsButton.interactable = true;
        }
        else
        {
            levelAdsButton.interactable = false;
            storeAdsButton.interactable = false;
        }
    }

    /// <summary>
    /// The template position has to be read here, before any clones exist, because CreateMiniGem
    /// lays every clone out from it.
    /// </summary>
    void Start()
    {
        mgX = miniGem.GetComponent<RectTransform>().anchoredPosition.x;
        mgY = miniGem.GetComponent<RectTransform>().anchoredPosition.y;
        control = this;

        UpdateBuffAmounts();
        UpdateGemAmount();
    }
    /// <summary>
    /// ExitPopUp runs first, then the fade starts, and the canvas switch is delayed by fadeTime so
    /// that it happens while the screen is faded.
    /// </summary>
    public void StartGame() //Activated by "Play" button on main menu
    {
        ExitPopUp();
        GetComponent<UIAnimation>().TransitionAsFade();

        Invoke("InvokeStartGame", UIAnimation.fadeTime);
    }
    /// <summary>
    /// Started by name through Invoke, so renaming this method silently stops the call. It loads
    /// the level numbered by maxPassedLevel.
    /// </summary>
    void InvokeStartGame()
    {
        CameraZoom(true);
        GetComponent<PageTransitionControl>().TurnOffHomeCanvas();
        GetComponent<PageTransitionControl>().TurnOnInLevelCanvas();
        LevelCreationManager.levelCreationManager.LoadLevel(StageControl.stageControl.maxPassedLevel);//Load the appropriate level
    }
    /// <summary>
    /// Nothing happens while any of the three tutorial flags or ClickManager.isFinish is set.
    /// </summary>
    public void OpenStorePopUp()
    {
        if (!TutorialManager.tutorialManager.tunel && !TutorialManager.tutorialManager.speed && !TutorialManager.tutorialManager.tile && !ClickManager.isFinish)
        {
            UpdateAdsIns();

            // canBeExpanded is false so ExitPopUp does not grow a collapsed main menu or stage
            // list, and canBeShrinked is true so it shrinks an expanded main menu. Both are
            // restored right away so that later ExitPopUp calls behave normally.
            canBeExpanded = false;
            canBeShrinked = true;
            ExitPopUp();
            canBeShrinked = false;
            canBeExpanded = true;

            // This comes after ExitPopUp because ExitPopUp zooms in on the in-level page; the
            // zoom-out also disables the listed buttons again.
            CameraZoom(false);
            storePopUp.GetComponent<SelfAnimation>().AnimatePopUp(true);
        }
    }
    public void BuyGem(int val) //Gems that will be bought currently. These values can be changed also if you want to (However, product IDs attached to buttons should be changed too)
    {
        // 1, 2 and 3 map to the three IAPManager purchases; any other value only logs.
        switch (val)
        {
            case 1:
                IAPManager.manager.Buy20();
                break;
            case 2:
                IAPManager.manager.Buy100();
                break;
            case 3:
                IAPManager.manager.Buy400();
                break;
            default:
                Debug.Log("Gem amount was entered wrong!");
                break;
        }

    }
    public void RemoveAds()//Activated by "Remove Ads" button
    {
        IAPManager.manager.RemoveAds();
    }
    public void RestorePurchase() 
    {
        IAPManager.manager.RestorePurchases();
    }
    /// <summary>
    /// Unlike OpenStorePopUp, canBeShrinked stays false here, so an expanded main menu is left as
    /// it is, while an expanded stage list is still shrunk. There is no tutorial or finish check.
    /// </summary>
    public void OpenTradePopUp()
    {
        canBeExpanded = false;
        ExitPopUp();
        canBeExpanded = true;

        CameraZoom(false);
        tradePopUp.GetComponent<SelfAnimation>().AnimatePopUp(true);
        UpdateBuffButtonStates(); //Checks buy buttons and updates the states accordingly whether user has enough gems to buy any in-game item
    }
    /// <summary>
    /// Charges the price by passing it as a negative amount, then credits one tunnel. Whether this
    /// can be clicked depends on the interactable states set by UpdateBuffButtonStates, which runs
    /// again at the end to refresh the buttons and counters.
    /// </summary>
    public void GetTunnel()
    {
        DataSave.SetGemCount(-gemPurchaseAmount);
        DataSave.SetTunnelCount(1);
        AnalyticsManager.LogBuy_tunnelEvent();
        UpdateBuffButtonStates();
    }
    /// <summary>
    /// Same flow as GetTunnel, crediting one speed buff.
    /// </summary>
    public void GetSpeed()
    {
        DataSave.SetGemCount(-gemPurchaseAmount);
        DataSave.SetSpeedCount(1);
        AnalyticsManager.LogBuy_speedEvent();
        UpdateBuffButtonStates();
    }
    /// <summary>
    /// Same flow as GetTunnel, crediting one tile.
    /// </summary>
    public void GetBlock()
    {
        DataSave.SetGemCount(-gemPurchaseAmount);
        DataSave.SetTileCount(1);
        AnalyticsManager.LogBuy_tileEvent();
        UpdateBuffButtonStates();
    }
    public void WatchAdGetGem(int gemAmount)
    {
        // Must be set before the video is shown, so that the reward handling knows how many gems
        // to grant.
        AdsManager.rewardedType = gemAmount; //User will get exact gem amount as specified in the store (100 gem --> 100 gem)
        AdsManager.manager.ShowRewardBasedVideo(); 
    }
    public void BuyCompleteGem(int gemAmount) //Called from AdsManager
    {
        // Adds the rewarded amount, then refreshes the buy buttons and counters, since the new
        // total may now reach the price.
        DataSave.SetGemCount(gemAmount);
        UpdateBuffButtonStates();
    }

    /// <summary>
    /// Runs only when the tunnel tutorial is active or no tutorial is active. A tutorial does not
    /// need a stored tunnel; otherwise a count of 0 opens the trade pop-up instead. For example,
    /// with no tutorial and 0 tunnels, the trade pop-up opens.
    /// </summary>
    public void TunnelButton() //Called by "Tunnel" button. Prepares the environment for user to use "Tunnel" buff effectively.
    {
        if (TutorialManager.tutorialManager.tunel || (!TutorialManager.tutorialManager.tunel && !TutorialManager.tutorialManager.speed && !TutorialManager.tutorialManager.tile))
        {
            if (DataSave.GetTunnelCount() > 0 || TutorialManager.tutorialManager.tunel)
            {
                // Hides the buff arrow's first child and the timer labels, and sets
                // LevelManager.timeZero. ExitBuffButton clears timeZero, but it does not undo the
                // arrow child.
                BuffControl.buffControl.arrow.transform.GetChild(0).gameObject.SetActive(false);
                ArrowAndLabelState(false);
                LevelManager.timeZero = true;
                // The bottom buttons are swapped 0.2 s later by InvokeBottom(false), which also
                // sets buffPressed to true.
                StartCoroutine(InvokeBottom(false));

                // Shows the sprite only on crossroads whose collider is still enabled;
                // ExitBuffButton hides the same set again.
                foreach (Crossroad node in TouchManager.touch.crossroads)
                {
                    if (node.gameObject.GetComponent<Collider2D>().enabled)//Only activates correct pointer. If target is pointed out as incorrect earlier, it cannot turn as a correct target back
                    {
                        node.gameObject.GetComponent<SpriteRenderer>().enabled = true;
                    }
                }

                // ExitBuffButton is what sets this flag back to false.
                TouchManager.touch.tunnel = true;

                GetComponent<UIAnimation>().AnimateBottomShrink();
                HandMove.handMove.StartBuff();
            }
            else
            {
                OpenTradePopUp(); //Open trade pop up if user doesn't have the item.
            }
        }
    }
    /// <summary>
    /// Uses the same gate as TunnelButton, applied to the speed tutorial flag and the stored speed
    /// count.
    /// </summary>
    public void SpeedButton() //Called by "Speed" button. Prepares the environment for user to use "Speed" buff effectively.
    {
        if (TutorialManager.tutorialManager.speed || (!TutorialManager.tutorialManager.tunel && !TutorialManager.tutorialManager.speed && !TutorialManager.tutorialManager.tile))
        {
            if (DataSave.GetSpeedCount() > 0 || TutorialManager.tutorialManager.speed)
            {
                BuffControl.buffControl.arrow.transform.GetChild(0).gameObject.SetActive(false);
                ArrowAndLabelState(false);
                LevelManager.timeZero = true;

                // Source buttons that already have a speeder are skipped; ExitBuffButton later
                // hides the speeder on every button.
                foreach (SourceButton btn in GameManager.buttonList)
                {
                    if (!btn.hasSpeeder)//Only activated button whose speed button has not been clicked yet
                    {
                        btn.speeder.SetActive(true);
                    }
                }
                StartCoroutine(InvokeBottom(false));

                TouchManager.touch.speed = true;

                GetComponent<UIAnimation>().AnimateBottomShrink();
                HandMove.handMove.StartBuff();
            }
            else
            {
                OpenTradePopUp();
            }
        }
    }

    /// <summary>
    /// Uses the same gate as TunnelButton, applied to the tile tutorial flag and the stored tile
    /// count; it also hides the progress bar.
    /// </summary>
    public void TileButton() //Called by "Tile" button. Prepares the environment for user to use "Tile" buff effectively.
    {
        if (TutorialManager.tutorialManager.tile || (!TutorialManager.tutorialManager.tunel && !TutorialManager.tutorialManager.speed && !TutorialManager.tutorialManager.tile))
        {
            if (DataSave.GetTileCount() > 0 || TutorialManager.tutorialManager.tile)
            {
                BuffControl.buffControl.arrow.transform.GetChild(0).gameObject.SetActive(false);
                ProgressBar.progressBar.progressBarParent.GetComponent<SelfAnimation>().AnimateProgress(false); //Progress bar - related to buff - should be disappeared
                ArrowAndLabelState(false);
                LevelManager.timeZero = true;

                StartCoroutine(InvokeBottom(false));

                TouchManager.touch.tile = true; //Tile can be generated if buff is activated

                TileGenerationManager.tileGenerationManager.CheckAvailableTiles(); //Some light sources can block the tile generation, therefore this function makes sure that every time tile buff is clicked, degeneration manager knows where the light sources are
                GetComponent<UIAnimation>().AnimateBottomShrink();
                HandMove.handMove.StartBuff();
            }
            else
            {
                OpenTradePopUp();
            }
        }
    }
    /// <summary>
    /// Does nothing while any tutorial flag is set. Otherwise it reverses all three buffs together,
    /// whichever one was active, and refreshes the buff counters.
    /// </summary>
    public void ExitBuffButton() //Called by "Back" button mostly. Resets every changes that is made in other buff functions (TunelButton, SpeedButton, TileButton)
    {
        if (!TutorialManager.tutorialManager.tunel && !TutorialManager.tutorialManager.speed && !TutorialManager.tutorialManager.tile)
        {
            UpdateBuffAmounts();
            LevelManager.timeZero = false;
            ArrowAndLabelState(true);
            GetComponent<GameManager>().DeactivateAnim();

            // The swap back is delayed by 0.2 s, so the exit button is still active when the check
            // below runs.
            StartCoroutine(InvokeBottom(true));
            // The shrink animation runs only while the exit button is shown, that is, while a
            // buff's bottom layout is up.
            if (exitBuffButton.gameObject.activeSelf)
            {
                GetComponent<UIAnimation>().AnimateBottomShrink();
            }

            ProgressBar.progressBar.progressBarParent.GetComponent<SelfAnimation>().AnimateProgress(true);

            foreach (Crossroad node in TouchManager.touch.crossroads)
            {
                if (node.gameObject.GetComponent<Collider2D>().enabled)
                {
                    node.gameObject.GetComponent<SpriteRenderer>().enabled = false;
                }
            }
            TouchManager.touch.tunnel = false;

            foreach (SourceButton btn in GameManager.buttonList)
            {
                btn.speeder.SetActive(false);
            }

            // Tiles are cleared and the tunnel, speed and tile flags all end up false, even when
            // the tile buff was not the one in use.
            TileGenerationManager.tileGenerationManager.ClearAllTiles();

            TouchManager.touch.speed = false;
            TouchManager.touch.tile = false;
        }
    }
    /// <summary>
    /// Only the image's alpha changes, 1 or 0; whether the object is active is decided by
    /// BottomButtonsActive.
    /// </summary>
    public void ExitBuffSprite(bool state)
    {
        if (state) //Shows Back button if no tutorial is running, otherwise hides it
        {
            exitBuffButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            exitBuffButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        }
    }
    IEnumerator InvokeBottom(bool state) //Has to invoke bottom, because if you do not use invoke, user can change traffic state without activating the gems (buff does not have enough time to be ready)
    {
        yield return new WaitForSeconds(.2f);
        BottomButtonsActive(state);
        ButtonState(state);
        // For example, InvokeBottom(false), started by a buff button, leaves buffPressed true, and
        // InvokeBottom(true), started by ExitBuffButton, leaves it false.
        buffPressed = !state;//If buffPressed is true, user cannot press back button, otherwise state will be turn back to false
    }
    /// <summary>
    /// Refused during tutorials or while ClickManager.isFinish is set. It logs the restart,
    /// increments AdsManager.adsCount and reloads currentLevel.
    /// </summary>
    public void ResetLevel() //Resets current level
    {
        if (!TutorialManager.tutorialManager.tunel && !TutorialManager.tutorialManager.speed && !TutorialManager.tutorialManager.tile && !ClickManager.isFinish)
        {
            AnalyticsManager.LogLevel_restartEvent(LevelManager.manager.currentLevel);
            AdsManager.adsCount++; //AdsManager has its own mechanism due to which ads occurs in every 3rd level won
            ExitPopUp();
            CameraZoom(false);
            GetComponent<UIAnimation>().MoveInMenu();
            ButtonState(true);

            LevelCreationManager.levelCreationManager.LoadLevel(LevelManager.manager.currentLevel);
        }
    }
    /// <summary>
    /// Refused during tutorials or while ClickManager.isFinish is set. It closes the other pop-ups,
    /// zooms out and shows the pause pop-up.
    /// </summary>
    public void PauseGame() //Activated by puase button
    {
        if (!TutorialManager.tutorialManager.tunel && !TutorialManager.tutorialManager.speed && !TutorialManager.tutorialManager.tile && !ClickManager.isFinish)
        {
            ExitPopUp();
            CameraZoom(false);
            pausePopUp.GetComponent<SelfAnimation>().AnimatePopUp(true);
        }
    }
    public void OpenChapters() //Activated by ResumeButton (pausePopUp)
    {
        // The star total is refreshed before the fade starts, so the chapter page already shows it
        // when it appears.
        totalStarAmount.text = "x" + DataSave.GetTotalStarCount().ToString();
        ExitPopUp();
        CameraZoom(false);
        ButtonState(true);

        GetComponent<UIAnimation>().TransitionAsFade();

        Invoke("InvokeOpenChapters", UIAnimation.fadeTime);
    }
    /// <summary>
    /// Called by name through Invoke after fadeTime. It turns off both the in-level and the home
    /// canvases before turning on the level canvas.
    /// </summary>
    void InvokeOpenChapters()
    {
        GetComponent<PageTransitionControl>().TurnOffInLevelCanvas();
        GetComponent<PageTransitionControl>().TurnOffHomeCanvas();
        GetComponent<PageTransitionControl>().TurnOnLevelCanvas();
    }
    public void ResumeGame() //Activated by back button (pausePopUp)
    {
        ExitPopUp();
    }
    public void SoundOptions() //Change sprite of sound button and mute/unmute the sound of the game. Sound manager has its own mechanism. In details, in_game sound does not occur in  level page and vice versa
    {
        // The visible button decides the direction: if the on-button is shown it is swapped for
        // the off-button, and the other way round.
        if (soundOnButton.activeSelf)
        {
            soundOnButton.SetActive(false);
            soundOffButton.SetActive(true);
        }
        else
        {
            soundOnButton.SetActive(true);
            soundOffButton.SetActive(false);
        }
    }
    /// <summary>
    /// Plays the gem animation, credits collectedGem to the saved total, fills the progress bar,
    /// disables the buttons and writes the header, then waits 0.75 s before the pop-up opens.
    /// </summary>
    public void OpenLevelPassedPopUp() //LevelPassedPopUpController also has this function. In details, it invokes "InvokeOpenLevelPassedPopUp" method
    {
        UpdateAdsIns();
        // With no gems collected, no mini-gem animation plays, but AddCollectedGems still runs and
        // writes an "x0" label.
        if (collectedGem > 0)
        {
            CollectGems(); //Activate Gem (in the gem button; update UI) collection animation
            gemButtonText.GetComponent<SelfAnimation>().ExpandShrink();
        }
        AddCollectedGems();

        GetComponent<UIAnimation>().AnimateProgressBar();
        ButtonState(false);
        UpdateLevelNoText(LevelManager.manager.currentLevel);

        Invoke("InvokeOpenLevelPassedPopUp", 0.75f); //Give enough time to the progress bar to fill-up to the end before switching to the next page
    }
    void InvokeOpenLevelPassedPopUp()
    {
        ExitPopUp();
        // Clearing isFinish lets the store, pause and reset handlers act again.
        ClickManager.isFinish = false;
        CameraZoom(false);
        ButtonState(false);
        levelPassedPopUp.GetComponent<SelfAnimation>().AnimatePopUp(true);
        // Reveals collectedStar stars, starting after a 0.3 s delay.
        StartCoroutine(ActivateLevelPassedStars(collectedStar, .3f));//Activate star UI

        GetComponent<UIAnimation>().MoveOutMenu();
        // Runs last, so any buff that was active when the level ended is reset; it does nothing
        // while a tutorial flag is set.
        ExitBuffButton();
    }
    public void NextLevel()
    {
        ExitPopUp();
        CameraZoom(false);
        GetComponent<UIAnimation>().MoveInMenu();
        ButtonState(true);
        // Loads the level after currentLevel; no upper bound is checked here.
        LevelCreationManager.levelCreationManager.LoadLevel(LevelManager.manager.currentLevel + 1);
    }
    public void ShareLevel() //No need for this function for now
    {
    }
    public void BackButton()
    {
        // While this flag is true, ExitPopUp leaves the stage list untouched, so only the main
        // menu and the pop-ups are affected before the fade.
        backButtonIsPressed = true;
        ExitPopUp();//Exit stage pop-up
        backButtonIsPressed = false;
        GetComponent<UIAnimation>().TransitionAsFade();
        Invoke("InvokeBackButton", UIAnimation.fadeTime);
    }
    void InvokeBackButton()
    {
        GetComponent<PageTransitionControl>().TurnOffLevelCanvas();
        GetComponent<PageTransitionControl>().TurnOnHomeCanvas();
    }
    /// <summary>
    /// Closes all four pop-ups, toggles the main menu and the stage list by their current scale,
    /// and finally re-enables the shared buttons. For example, a main menu at scale 0 with
    /// canBeExpanded true is animated open.
    /// </summary>
    public void ExitPopUp() //Basically exit whatever pop-up you are currently at
    {
        string page = GetComponent<PageTransitionControl>().currentPage;
        // Callers that open a pop-up call CameraZoom(false) after this call, so on the in-level
        // page their zoom-out is the one that remains.
        if (page == "InLevelPage")//If the page is main level, camera should be zoomed in again
        {
            CameraZoom(true);
        }
        storePopUp.GetComponent<SelfAnimation>().AnimatePopUp(false);
        tradePopUp.GetComponent<SelfAnimation>().AnimatePopUp(false);
        pausePopUp.GetComponent<SelfAnimation>().AnimatePopUp(false);
        levelPassedPopUp.GetComponent<SelfAnimation>().AnimatePopUp(false);
        // Each menu is checked only while its parent object is active, so menus on hidden canvases
        // keep their scale.
        if (mainMenu.transform.parent.gameObject.activeSelf)
        {
            if (mainMenu.GetComponent<RectTransform>().localScale.x != 0)//Main menu expands or shrinks regarding its current state
            {
                if (canBeShrinked) //CanBeShrinked is true, if stage menu or main menu is expanded. Otherwise, false
                {
                    mainMenu.GetComponent<SelfAnimation>().AnimatePopUp(false);
                }
            }
            else if (canBeExpanded)//Only expands main menu if CanBeExpanded is true. Otherwise false. It is usually set to false, if we are about to open a pop-up
            {
                mainMenu.GetComponent<SelfAnimation>().AnimatePopUp(true);
            }
        }
        if (stageList.transform.parent.gameObject.activeSelf && !backButtonIsPressed)//Stage List expands or shrinks regarding its current state
        {
            if (stageList.GetComponent<RectTransform>().localScale.x != 0)
            {
                stageList.GetComponent<SelfAnimation>().AnimatePopUp(false);
            }
            else if (canBeExpanded)//Only expands stage list if CanBeExpanded is true. Otherwise false. It is usually set to false, if we are about to open a pop-up
            {
                stageList.GetComponent<SelfAnimation>().AnimatePopUp(true);
            }
        }
        // This runs after CameraZoom(true) above, so the buttons end up enabled whatever the zoom
        // state.
        ButtonState(true);
    }
    public void CameraZoom(bool state) //Zoom in and zoom out the main camera. Before game starts, object is far away from play area and camera is zoomed out with animation script. After game starts, camera is zoomed in with animation script
    {
        if (state) //zoom in camera
        {
            // The camera Animator runs only while zoomed in; zooming out disables it and sets a
            // very large orthographic size.
            Camera.main.GetComponent<Animator>().enabled = true;
            Camera.main.orthographicSize = 8.77f;
        }
        else //zoom out camera
        {
            Camera.main.GetComponent<Animator>().enabled = false;
            Camera.main.orthographicSize = 1000000f;
        }
        // timeZero is always the inverse of the zoom state, and the shared buttons follow the zoom
        // state, so zooming out also disables them.
        LevelManager.timeZero = !state;
        ButtonState(state);
    }

    //Set stars and gems relative to your inputs
    //More detail can be achieved in LevelManager.cs, "CalculateStarAndGem" method
    public void SetStar(int starNum = 0)
    {
        collectedStar += starNum;
        if (collectedStar > 3 || collectedStar < 0)//Collected star num should be in between 0 and 3
        {
            Debug.Log("Number of stars is wrong! - # star: " + collectedStar);
        }
        switch (collectedStar)
        {
            case 1:
                star_1.SetActive(true);
                star_2.SetActive(false);
                star_3.SetActive(false);
                break;
            case 2:
                star_1.SetActive(true);
                star_2.SetActive(true);
                star_3.SetActive(false);
                break;
            case 3:
                star_1.SetActive(true);
                star_2.SetActive(true);
                star_3.SetActive(true);
                break;
            default:
                star_1.SetActive(false);
                star_2.SetActive(false);
                star_3.SetActive(false);
                break;
        }
    }
    /// <summary>
    /// Adds gemNum and rebuilds the row. For example, 3 + (-1) = 2 sets decrease, so both clones
    /// are drawn without animation. A negative total is logged and kept, and CreateMiniGem then
    /// leaves the old row unchanged.
    /// </summary>
    public void SetGem(int gemNum = 0)
    {
        bool decrease = false;
        int oldGem = collectedGem;
        collectedGem += gemNum;
        if (collectedGem < oldGem)
        {
            decrease = true;
        }
        if (collectedGem < 0)//Collected gem num should not go below zero
        {
            Debug.Log("Number of gems is wrong! - # gem: " + collectedGem);
        }
        CreateMiniGem(collectedGem, decrease);//Creates gem in gem button at UI
    }
    /// <summary>
    /// Returns before destroying anything when gemNum is negative. Otherwise it destroys all clones
    /// and builds gemNum new ones, so 0 leaves an empty row.
    /// </summary>
    void CreateMiniGem(int gemNum, bool decrease)
    {
        if (gemNum < 0)
        {
            return;
        }
        for (int i = 0; i < miniGemList.Count; i++)
        {
            Destroy(miniGemList[i]);
        }
        miniGemList.Clear();//Clears all gems and recreate them to save some amount of memory
        for (int i = 0; i < gemNum; i++)
        {
            GameObject newMiniGem = Instantiate(miniGem);
            newMiniGem.transform.SetParent(miniGem.transform.parent);
            // Every clone is reparented under the template's parent, spaced 50 units apart; the
            // local scale is reset to one afterwards because reparenting keeps the world scale.
            newMiniGem.GetComponent<RectTransform>().anchoredPosition = new Vector3(mgX + i * 50f, mgY, 1f);
            newMiniGem.GetComponent<RectTransform>().transform.localScale = Vector3.one;
            newMiniGem.SetActive(true);
            miniGemList.Add(newMiniGem);
            // Only the newest clone keeps its animator, and only when the total grew. For example,
            // with gemNum 3 and no decrease, clones 0 and 1 are frozen and clone 2 animates; with
            // gemNum 1, the single clone animates.
            if ((gemNum != 1 && i + 1 != gemNum) || decrease)//If decrease is true OR it is not the last element and there are more than 1 element, turn off animator
            {
                newMiniGem.GetComponent<Animator>().enabled = false;
            }
        }
    }
    /// <summary>
    /// CameraZoom, ExitPopUp, ResetLevel, OpenChapters, NextLevel, InvokeBottom and the
    /// level-passed path all toggle this same set of buttons.
    /// </summary>
    private void ButtonState(bool state)//Changes whether button is interactable in all canvas
    {
        gemButton.interactable = state;
        pauseButton.interactable = state;
        tunnelButton.interactable = state;
        speedButton.interactable = state;
        roadButton.interactable = state;
        resetButton.interactable = state;
        backButton.interactable = state;
        stageGemButton.interactable = state;
        levelNoButton.interactable = state;
    }
    private void BottomButtonState(bool state)//Changes whether button is interactable only in in-level canvas
    {
        tunnelButton.interactable = state;
        speedButton.interactable = state;
        roadButton.interactable = state;
        resetButton.interactable = state;
    }
    /// <summary>
    /// When showing, the tunnel button needs BuffControl.numOfBuffs above 0 and the road button
    /// needs it above 1; when hiding, both are hidden. The reset button follows state, and the exit
    /// button gets the opposite.
    /// </summary>
    private void BottomButtonsActive(bool state)//Makes button active
    {
        if (state)
        {
            if (BuffControl.numOfBuffs > 0)
            {
                tunnelButton.gameObject.SetActive(state);
            }
            if (BuffControl.numOfBuffs > 1)
            {
                roadButton.gameObject.SetActive(state);
            }
        }
        else
        {
            tunnelButton.gameObject.SetActive(state);
            roadButton.gameObject.SetActive(state);
        }
        resetButton.gameObject.SetActive(state);
        exitBuffButton.gameObject.SetActive(!state);
        // The exit button is made opaque only when no tutorial is running; during a tutorial it
        // stays active but fully transparent.
        if (!TutorialManager.tutorialManager.tunel && !TutorialManager.tutorialManager.speed && !TutorialManager.tutorialManager.tile)
        {
            ExitBuffSprite(true);
        }
        else
        {
            ExitBuffSprite(false);
        }
    }
    private void ArrowAndLabelState(bool state) //Labels are larger than sprite of pointer itself. Keep the sprite, but hide the labels
    {                                           //Labels are basically above/below the clock and there should be
        if (!state)
        {
            // Hiding is unconditional, for every timer.
            foreach (Timer timer in GameManager.timerList)
            {
                timer.timeLabel.SetActive(false);
            }
        }
        else
        {
            foreach (Timer timer in GameManager.timerList)
            {
                // Showing also restarts the clock from maxTime, and only for timers whose target
                // has not been touched.
                if (!timer.targetIsTouched)
                {
                    timer.timeLabel.SetActive(true);//Only sets the labels active if its target is not touched yet
                    timer.clock.GetComponent<SelfAnimation>().StartClock(timer.maxTime);
                }
            }
        }
    }
    /// <summary>
    /// Calls Collect on every mini-gem currently in the row; the row itself is not cleared here.
    /// </summary>
    public void CollectGems()//Each miniGem collection
    {
        foreach (GameObject mg in miniGemList)
        {
            mg.GetComponent<SelfAnimation>().Collect();
        }
    }
    /// <summary>
    /// After zeroing, the calls to SetGem and SetStar with their default of 0 redraw the UI, which
    /// destroys all mini-gems and hides the three stars.
    /// </summary>
    public void ClearGemsAndStars() //Exit level page or game page. Clears all star and gem amount in the cache
    {
        collectedGem = 0;
        collectedStar = 0;
        calcGem = 0;
        calcStar = 0;
        SetGem();
        SetStar();
    }
    public void CalculateStar(int n)
    {
        calcStar += n;
    }
    public void CalculateGem(int n)
    {
        calcGem += n;
    }
    /// <summary>
    /// The whole collectedGem count is passed to the saved total as one amount, and then every gem
    /// label is refreshed from it.
    /// </summary>
    void AddCollectedGems()
    {
        collectedGemAmount.text = "x" + collectedGem.ToString() + " COLLECTED";
        DataSave.SetGemCount(collectedGem);
        UpdateGemAmount();
    }
    /// <summary>
    /// The loop starts at 0, which matches no case, so a score of 0 only sets the text. For
    /// example, with starNum 2: wait 0.3 s, star 1 and a shake, wait 0.2 s, star 2 and a shake,
    /// with no wait after the last star.
    /// </summary>
    IEnumerator ActivateLevelPassedStars(int starNum, float delayTime)
    {
        UpdateMotivationText(starNum);
        yield return new WaitForSeconds(delayTime);
        for (int i = 0; i <= starNum; i++)
        {
            switch (i)
            {
                case 1:
                    passedStar_1.SetActive(true);
                    levelPassedPopUp.GetComponent<SelfAnimation>().ShakeIt();
                    break;
                case 2:
                    passedStar_2.SetActive(true);
                    levelPassedPopUp.GetComponent<SelfAnimation>().ShakeIt();
                    break;
                case 3:
                    passedStar_3.SetActive(true);
                    levelPassedPopUp.GetComponent<SelfAnimation>().ShakeIt();
                    break;
            }
            if (i < starNum)
            {
                yield return new WaitForSeconds(.2f);
            }
        }
    }
    /// <summary>
    /// Hides all three stars; ActivateLevelPassedStars only ever turns stars on.
    /// </summary>
    public void DisablePassedStars()
    {
        passedStar_1.SetActive(false);
        passedStar_2.SetActive(false);
        passedStar_3.SetActive(false);
    }
    public void ChangeLevelNoText(int levelNo)
    {
        inLevelNoText.GetComponent<Text>().text = "#" + levelNo.ToString();
    }
    /// <summary>
    /// The shadow text copies the header's final string, so both always read the same.
    /// </summary>
    void UpdateLevelNoText(int levelNo)//Called when user completes a level and shows the current level number
    {
        levelNoHeaderTxt.GetComponent<Text>().text = "#" + levelNo.ToString() + " COMPLETED";
        levelNoHeaderShadowTxt.GetComponent<Text>().text = levelNoHeaderTxt.GetComponent<Text>().text;
    }
    /// <summary>
    /// Values outside 0 to 3 leave the previous text in place.
    /// </summary>
    void UpdateMotivationText(int starNum)
    {
        switch (starNum)
        {
            case 0:
                motivationText.GetComponent<Text>().text = "GOOD!";
                break;
            case 1:
                motivationText.GetComponent<Text>().text = "GREAT!";
                break;
            case 2:
                motivationText.GetComponent<Text>().text = "EXCELLENT!";
                break;
            case 3:
                motivationText.GetComponent<Text>().text = "PERFECT!";
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Reads the three saved buff counts and shows each as "x" followed by the number.
    /// </summary>
    void UpdateBuffAmounts()
    {
        buffTunnelAmount.text = "x" + DataSave.GetTunnelCount().ToString();
        buffSpeedAmount.text = "x" + DataSave.GetSpeedCount().ToString();
        buffTileAmount.text = "x" + DataSave.GetTileCount().ToString();
    }
    /// <summary>
    /// The saved total is read once, and the same string is copied to the other three labels.
    /// </summary>
    public void UpdateGemAmount()
    {
        inLevelGemAmount.text = "x" + DataSave.GetGemCount().ToString();
        storeGemAmount.text = inLevelGemAmount.text;
        levelGemAmount.text = inLevelGemAmount.text;
        itemGemAmount.text = inLevelGemAmount.text;
    }
    /// <summary>
    /// Refreshes the ad buttons, enables all three buy buttons together only when the saved gems
    /// reach gemPurchaseAmount, then refreshes the buff and gem counters.
    /// </summary>
    private void UpdateBuffButtonStates()
    {
        UpdateAdsIns();
        if (DataSave.GetGemCount() < gemPurchaseAmount) //gemPurchaseAmount is the amount user has to spend when buying a buff with gem
        {
            getTunnelButton.interactable = false;
            getSpeedButton.interactable = false;
            getTileButton.interactable = false;
        }
        else
        {
            getTunnelButton.interactable = true;
            getSpeedButton.interactable = true;
            getTileButton.interactable = true;
        }
        UpdateBuffAmounts();
        UpdateGemAmount();
    }
}
