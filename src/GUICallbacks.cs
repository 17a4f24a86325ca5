/*
 * Routes the game's UI button clicks to the shop, game controller, GUI controller, save data and
 * the native bridge. Most handlers first check that PatternSystem reports loading complete and do
 * nothing otherwise. The handlers keep no state between clicks beyond a platform flag set in
 * Awake, and hand-offs that finish later, such as dialogs and purchases, go through data saved in
 * GameData or through callback methods. The save-me flow is the most involved. It spends bills
 * from saved storage before those earned in the run, and on mobile it pauses the countdown while
 * it offers a bill package.
 */
using UnityEngine;
using System;
using Parse;

public class GUICallbacks : MonoBehaviour
{
    //The static instance
    public static GUICallbacks instance;

    //Indicates if is the platform is Android or iOS
    private bool isiOSorAndroid = false;

	/// <summary>
	/// Used for instance calls such as analytics logging. Store, mail and URL calls go through
	/// static members of the same type instead.
	/// </summary>
	public AlleTro.Bridge bridge;

    //The Constructor
    public GUICallbacks ()
    {
    }

    /// <summary>
    /// Registers the singleton and records the platform before any Start runs, so click handlers
    /// can rely on both.
    /// </summary>
    private void Awake ()
    {
        GUICallbacks.instance = this;

        //Verifies what platform is the current platform, and set the variable accordingly
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            isiOSorAndroid = true;
        }
        else
        {
            isiOSorAndroid = false;
        }
    }

    /// <summary>
    /// Brings the audio listener in line with the saved sound setting at launch. OnClickMMSound
    /// later flips both the setting and the listener together, so they stay matched only because of
    /// this first step.
    /// </summary>
    void Start ()
    {
        if (GameData.LoadSound () == false)
        {
            AppEventHandler.AudioListenerPause(true);
        }
    }

    /**************** Main Menu ****************/

    //Changes the language in the list
    public void OnClickMMChangeLanguage ()
    {
        // Steps to the next language in the list and wraps past the end. Example with three
        // languages: index 2 becomes 3, which equals Count, so it resets to 0. If the current
        // language is not in the list, IndexOf gives -1, and that becomes 0.
        int currentLanguageIndex = I2.Loc.LocalizationManager.GetAllLanguages().IndexOf(I2.Loc.LocalizationManager.CurrentLanguage);
        currentLanguageIndex = currentLanguageIndex + 1;
        if (currentLanguageIndex >= I2.Loc.LocalizationManager.GetAllLanguages().Count)
        {
            currentLanguageIndex = 0;
        }
        I2.Loc.LocalizationManager.CurrentLanguage = I2.Loc.LocalizationManager.GetAllLanguages()[currentLanguageIndex];
        // Shows the new language's name on the label in the menu.
        GUIControllerGP.instance.language.text = I2.Loc.LocalizationManager.CurrentLanguage;
    }

    //Goes to the shop screen
    public void OnClickMMNext ()
    {
        // Goes on only if SelectPlayer succeeds. On the first play the shop is skipped and the
        // game starts straight away through OnClickMMPlay.
        if (PatternSystem.instance.GetLoadingComplete())
        {
            if (ShopCharacter.instance.SelectPlayer())
            {
                if (GameController.instace.firstPlay)
                {
					OnClickMMPlay ();
                }
                else
                {
                    GUIControllerGP.instance.ShopScreen();
                }
            }
        }
    }

    //Goes to back screen
    public void OnClickMMBack ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            GUIControllerGP.instance.InitialScreen(true);
        }
    }

    //Buy a car calls BuyCar method
    public void OnClickMMBuyCar ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            ShopCharacter.instance.BuyCar();
        }
    }
    
    //Buy Mission x
    public void OnClickMMBuyMission ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            // Tells which of the three mission buttons sent the click by comparing the current
            // NGUI button's object with each one. A click from any other object buys nothing.
            if (UIButton.current.gameObject == GUIControllerGP.instance.buyMissionButtons[0].gameObject)
            {
                ShopCharacter.instance.BuyMission(0);
            }
            else if (UIButton.current.gameObject == GUIControllerGP.instance.buyMissionButtons[1].gameObject)
            {
                ShopCharacter.instance.BuyMission(1);
            }
            else if (UIButton.current.gameObject == GUIControllerGP.instance.buyMissionButtons[2].gameObject)
            {
                ShopCharacter.instance.BuyMission(2);
            }
        }
    }

    //Shows the Upgrade shop
    public void OnClickMMShowUpgradeItems ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            GUIControllerGP.instance.ShowUpgradeItemsShop();
        }
    }


    //Shows the single use items Shop
    public void OnClickMMShowSingleUseItems ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            GUIControllerGP.instance.ShowSingleUseItemsShop();
        }
    }

    //Upgrade the nitro item, calls the UpgradeNitro of the ShopCharacter, and if it's sucessfull, changes the UI
    public void OnClickMMUpgradeNitro ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            // The upgrade bar is refreshed only when the shop reports success, so a failed upgrade
            // leaves the UI unchanged.
            if (ShopCharacter.instance.UpgradeNitro())
            {
                GUIControllerGP.instance.UpdateUpgradeBars("Nitro");
            }
        }        
    }


    //Upgrade the magnet item, calls the UpgradeMagnet of the ShopCharacter, and if it's sucessfull, changes the UI
    public void OnClickMMUpgradeMagnet ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            if (ShopCharacter.instance.UpgradeMagnet())
            {
                GUIControllerGP.instance.UpdateUpgradeBars("Magnet");
            }
        }
    }

    //Upgrade the mult score item, calls the UpgradeMultScore of the ShopCharacter, and if it's sucessfull, changes the UI
    public void OnClickMMUpgradeMultScore ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            if (ShopCharacter.instance.UpgradeMultScore())
            {
                GUIControllerGP.instance.UpdateUpgradeBars("MultScore");
            }
        }
    }

    //Buy the box calls the BuyBox method from the ShopCharacter, if it is sucessful, changes the UI
    public void OnClickMMBuyBox ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            // The box-opening screen is shown only when BuyBox returns true.
            if (ShopCharacter.instance.BuyBox())
            {
                GUIControllerGP.instance.OpenBoxScreen();
            }
        }
    }

    //Buy the Impulse item calls the BuyImpulse method from the ShopCharacter
    public void OnClickMMBuyImpulse ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            ShopCharacter.instance.BuyImpulse();
        }
    }

    //Buy the Shield item calls the BuyShield method from the ShopCharacter
    public void OnClickMMBuyShield ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            ShopCharacter.instance.BuyShield();
        }
    }

    //Buy the Full Multiply item calls the BuyFullMultiply method from the ShopCharacter
    public void OnClickMMBuyFullMultiply ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            ShopCharacter.instance.BuyFullMultiply();
        }
    }

    //Buy the Free Coins by calls the FreeCoins method from the ShopCharacter
    public void OnClickMMFreeCoins ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
			// The analytics event is logged before the shop call, so it is recorded however
			// FreeCoins turns out.
			bridge.logEventGoogleAnalytics("Free Coins", "Pressed");
            ShopCharacter.instance.FreeCoins();
        }
    }

	public void OnClickMMNoAds ()
	{
		if (PatternSystem.instance.GetLoadingComplete())
		{
			// Marks a purchase as in progress before the native store request, the same pattern
			// every product purchase in this class follows.
			ShopCharacter.instance.buying = true;
			AlleTro.Bridge.buyProduct("com.calvonia.championsridingtrails.noads");
		}
	}

    /**************** Game Paused ****************/

    //Changes the game state to playing
    public void OnClickMMPlay ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            // Starts recording on GameController while this component runs the replay coroutine,
            // which starts the run.
            GameController.instace.StartCoroutine(GameController.instace.StartRecording());
            StartCoroutine(GUIControllerGP.instance.Replay());
        }
    }

    //Changes the sound state to on or off
    public void OnClickMMSound ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            // Flips the saved sound flag and writes it to disk, then flips the listener pause
            // state from its current value rather than from the saved flag.
            GameData.SaveSound(!GameData.LoadSound());
            GameData.SaveToDisk();
            AppEventHandler.AudioListenerPause(!AudioListener.pause);
            GUIControllerGP.instance.UpdateSoundBtt();
        }
    }

    //Opens the cross promotion product in the store
    public void OnClickMMCrossPromotionUp ()
    {
        //Logs the Google Analytics event
        bridge.logEventGoogleAnalytics("Cross Promotion", GameData.LoadNameIconUpCrossPromotion(), "First Icon");

        AlleTro.Bridge.viewStoreProduct(GameData.LoadUrlIconUpCrossPromotion());
    }

    //Opens the cross promotion product in the store
    public void OnClickMMCrossPromotionDown ()
    {
        //Logs the Google Analytics event
        bridge.logEventGoogleAnalytics("Cross Promotion", GameData.LoadNameIconDownCrossPromotion(), "Second Icon");

        AlleTro.Bridge.viewStoreProduct(GameData.LoadUrlIconDownCrossPromotion());
    }

    /**************** Options Menu ****************/

    public void OnClickOMLeaderboard ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            // Unauthenticated players get a yes/no dialog instead, and its answer arrives in
            // OnDialogComplete.
            if (AppEventHandler.IsPlayerGameCenterAuthenticated())
            {
                AlleTro.Bridge.showLeaderboard(AppEventHandler.LeaderboardId);
            }
            else
            {
                AlleTro.Dialog dialog = AlleTro.Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_44"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_45"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_50"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_51"));
                dialog.OnComplete += OnDialogComplete;
            }
        }
    }

    /// <summary>
    /// On a yes, saves that leaderboards should be shown and starts the game center manager. A no
    /// changes nothing.
    /// </summary>
    void OnDialogComplete(bool result)
    {
        if(result == true)
        {
            //Save game data that we are showing the leaderboards
            GameData.SaveShowingLeaderboard(true);
            //Init game center
            AlleTro.Bridge.initGameCenterManager();
        }
    }

    //Does a Rate Us from UniRate
    public void OnClickOMRateUs ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            //Display the UniRate window in the screen
            UniRate.Instance.RateIfNetworkAvailable();
        }
    }

    //Opens the email for user to send feedbacks
    public void OnClickOMSendFeedback ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            string email = "support@studio.example";
            // The subject is the translated term, followed by a fixed platform label and the app's
            // bundle version in parentheses.
            string subject = Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_39") + " (ANDROID - V" + AppEventHandler.bundleVersion + ")"; 

            AlleTro.Bridge.sendMail(subject, email);
        }
    }

    //Restores the purchases
	public void OnClickOMRestore ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
			AlleTro.Bridge.restorePurchases();
        }
    }

    /**************** Game Playing ****************/

    //Use the impulse item calls the Impulse method from the PlayerController, but before check if the item is avaible for use
    public void OnClickGPUseImpulse ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            // Conditions are tested left to right, so the null check on the player controller
            // comes before IsImpulseActive is called. A paused game or an impulse that is already
            // active blocks the use.
            if (!GameAttribute.gameAttribute.pause && GameController.instace.GetPlayerController() != null && GameController.instace.GetPlayerController().IsImpulseActive() == false)
            {
                // UseImpulse has to succeed before the sound, the slot update and the effect
                // happen, so a failed use changes nothing.
                if (ShopCharacter.instance.UseImpulse())
                {
                    SoundManager.instance.PlayingSound("UseItem", false, Vector3.zero);
                    GUIControllerGP.instance.UseSingleUseItem1();
                    GameController.instace.GetPlayerController().Impulse();
                }
            }
        }
    }

    //Use the shield item calls the Shield method from the PlayerController, but before check if the item is avaible for use
    public void OnClickGPUseShield ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            if (!GameAttribute.gameAttribute.pause && GameController.instace.GetPlayerController() != null && GameController.instace.GetPlayerController().IsShieldActive() == false)
            {
                // Outside the tutorial the shield can always be used. During the tutorial it works
                // only when the current step is the one GetTutorialStepInd returns for "shield".
                if (!GameController.instace.IsDoingTutorial() || ((GameController.instace.IsDoingTutorial()) &&  (GameController.instace.tutorialStep == GameController.instace.GetTutorialStepInd("shield"))))
                {
                    if (ShopCharacter.instance.UseShield())
                    {
                        SoundManager.instance.PlayingSound("UseItem", false, Vector3.zero);
                        GUIControllerGP.instance.UseSingleUseItem2();
                        GameController.instace.GetPlayerController().Shield();
                    }
                }
            }
        }
    }

    //Use the full multiply item calls the FullMultiply method from the PlayerController, but before check if the item is avaible for use
    public void OnClickGPUseFullMultiply ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            // Same gating as the other single-use items: not paused, the controller exists, and
            // the effect is not already running.
            if (!GameAttribute.gameAttribute.pause && GameController.instace.GetPlayerController() != null && GameController.instace.GetPlayerController().IsFullMultiplyActive() == false)
            {
                if (ShopCharacter.instance.UseFullMultiply())
                {
					SoundManager.instance.PlayingSound("UseItem", false, Vector3.zero);
                    GUIControllerGP.instance.UseSingleUseItem3();
                    GameController.instace.GetPlayerController().FullMultiply();
                }
            }
        }
    }

    //Pause the game
    public void OnClickGPSuspend ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            // Only acts during a live run with lives left. It mutes the audio, pauses through
            // GameAttribute and sets the suspended flag, which OnClickGPResumeSuspend clears.
            if (GameAttribute.gameAttribute.isPlaying && GameAttribute.gameAttribute.life > 0)
            {
                AudioListener.volume = 0;
                GameAttribute.gameAttribute.Pause();
                GameAttribute.gameAttribute.suspended = true;
                bridge.logScreenGoogleAnalytics("Pause Menu");
            }
        }
    }

    //Resume the game from suspend
    public void OnClickGPResumeSuspend ()
    {
        // Clears the suspended flag before the shared resume path runs; that path does its own
        // loading check and restores volume.
        GameAttribute.gameAttribute.suspended = false;

        this.OnClickGPResume();
    }
    
    //Pause the game
    public void OnClickGPPause ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            // Unlike suspend, this tests GameController.IsPlaying and leaves the pause itself to
            // the GUI controller. Volume goes back to 1 in OnClickGPResume.
            if (GameController.instace.IsPlaying() && GameAttribute.gameAttribute.life > 0)
            {
                //Stops all sounds
                AudioListener.volume = 0;
                GUIControllerGP.instance.Pause();
            }
        }
    }

    //Resume the game from pause
    public void OnClickGPResume ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            
            // Resumes through the GUI controller and then restores full listener volume, undoing
            // the mute set by pause or suspend.
            GUIControllerGP.instance.Resume(3);
            //Plays all sounds
            AudioListener.volume = 1;
        }
    }

    //Save me method, before, verifies if the player have the bills to be saved, if not, offers a bills package to buy
    public void OnClickGPSaveMe ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {

            // Saved bills and bills earned this run together must cover the cost.
            if (GameData.LoadBill() + GameAttribute.gameAttribute.bill >= GameController.instace.GetSaveMeCost())
            {
                int currentBill = GameData.LoadBill();

                // Saved bills are spent first. Example: cost 6, saved 3, run 5 gives saved 0 and
                // run 5 - (6 - 3) = 2. With 10 saved, saved becomes 4 and the run bills are
                // untouched.
                if (currentBill >= GameController.instace.GetSaveMeCost())
                {
                    currentBill = currentBill - GameController.instace.GetSaveMeCost();
                    GameData.SaveBill(currentBill);
                }
                else
                {
                    GameData.SaveBill(0);
                    GameAttribute.gameAttribute.bill -= GameController.instace.GetSaveMeCost() - currentBill;
                }

                // A save that costs nothing is not logged to analytics.
                if(GameController.instace.GetSaveMeCost() > 0)
                {
                    bridge.logEventGoogleAnalytics("Save Me", "Done", "Bills", GameController.instace.GetSaveMeCost());
                }

                GUIControllerGP.instance.SaveMeOff();
                GameController.instace.SaveMe();
                // Writes the reduced saved bills to disk after the save is applied.
                GameData.SaveToDisk();
            }
            else
            {
                // Off mobile, a player who cannot pay is saved for free.
                if(!isiOSorAndroid)
                {
                    GUIControllerGP.instance.SaveMeOff();
                    GameController.instace.SaveMe();
                }
				else{
                  // Stops the countdown while an offer is shown. It is resumed below when no
                  // package fits, and otherwise handled later by ResetSaveMe in the dialog and
                  // message callbacks.
                  GameController.instace.PauseSaveMeCountDown();
                  int playerBills = GameData.LoadBill() + GameAttribute.gameAttribute.bill;
                  // How many bills are missing, shown in the offer text. Example: cost 10 and 2
                  // owned give 8.
                  int missingBills = GameController.instace.GetSaveMeCost() - playerBills;
                  string[] auxBillPackage = new string[3];
                  auxBillPackage[0] = "com.calvonia.championsridingtrails.bunchofbucks";
                  auxBillPackage[1] = "com.calvonia.championsridingtrails.heapofbucks";
                  auxBillPackage[2] = "com.calvonia.championsridingtrails.crateofbucks";

                  // Offers the first package, in array order, whose amount alone covers the cost.
                  // The loop stops at the first match. Example: 2 bills, cost 10, amounts {5, 15,
                  // 40} picks index 1 and shows 8 missing. If no package is large enough, nothing
                  // is shown and the countdown goes on.
                  int i;
                  for(i = 0; i <= auxBillPackage.Length-1; i++)
                  {
                      if(playerBills + ShopCharacter.instance.buyBillsAmount[i] >= GameController.instace.GetSaveMeCost())
                      {
                          if (AlleTro.Bridge.IsStoreLoaded && AlleTro.Bridge.IsConnected) // is online
                          {
                              AlleTro.Dialog dialog = AlleTro.Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_09"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_10") + missingBills.ToString() + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_11") + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_12") + ShopCharacter.instance.buyBillsAmount[i].ToString() + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_13") + AlleTro.Bridge.getProductLocalizedPrice(auxBillPackage[i]) + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_14"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_01"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_02"));
                              // Stores the chosen product id so that OnBuyMoreCoinsDialogComplete,
                              // which runs later, knows what to buy.
                              GameData.SavePackageToBuy(auxBillPackage[i]);
                              dialog.OnComplete += OnBuyMoreCoinsDialogComplete;
                              break;
                          }
                          else
                          {
                              // When the store is not loaded or the device is offline, it asks the
                              // store to load and shows a message, and the countdown stays paused
                              // until the message is closed.
                              AlleTro.Bridge.loadStore(); // try to load the store
                              AlleTro.Message message = AlleTro.Message.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_19"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_20") + missingBills.ToString() + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_21") + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_22") );
                              message.OnComplete += OnCompleteMessage;
                              break;
                          }
                      }
                  }
                  
                  // The loop reached the end without a break only if no package was large enough,
                  // so the countdown restarts right away.
                  if(i == auxBillPackage.Length)
                  {
                      GameController.instace.ResumeSaveMeCountDown();
                  }
                  
				}
            }
        }

    }
	
	/// <summary>
	/// Asks the shop for a video-paid save. The save itself is applied in OnGPSaveMeVideoComplete.
	/// </summary>
	public void OnClickGPSaveMeVideo() {
		if (PatternSystem.instance.GetLoadingComplete())
		{
			ShopCharacter.instance.FreeSaveMe();
		}
	}
	
	/// <summary>
	/// Has no loading check. It logs the video save, applies it, and resets the save-me state.
	/// </summary>
	public void OnGPSaveMeVideoComplete() {
        bridge.logEventGoogleAnalytics("Save Me", "Done", "Video");
		GUIControllerGP.instance.SaveMeOff();
		GameController.instace.SaveMe();
		GameController.instace.ResetSaveMe();
	}
	

    /// <summary>
    /// On a yes, sets the purchase flags, including one that marks the buy as coming from save me,
    /// and buys the package stored earlier. On a no, it resets the save-me state.
    /// </summary>
    void OnBuyMoreCoinsDialogComplete(bool result)
    {
        if (result == true)
        {
            ShopCharacter.instance.buying = true;
            GameData.SaveBuyingNutsFromSaveMe(true);
            AlleTro.Bridge.buyProduct(GameData.LoadPackageToBuy());
        }
        else
        {
            GameController.instace.ResetSaveMe();
        }
    }

	/// <summary>
	/// Called when the offline message is closed, and ends that save-me offer in the same way as
	/// declining the dialog.
	/// </summary>
	void OnCompleteMessage()
	{		
		GameController.instace.ResetSaveMe();
	}

    //Stops the game, update some stats in the screens, and send all the game data
    public void OnClickGPHome ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            // Restores volume, which pause or suspend may have set to 0, before leaving the run.
            AudioListener.volume = 1;

            if(GameController.instace.IsDoingTutorial())
            {
                // Stops the coroutine started under this name on GameController and reinitialises
                // the tutorial so the next run starts it fresh.
                GameController.instace.StopCoroutine("EndTutorial");
                GameController.instace.TutorialInit();
                GUIControllerGP.instance.goAnim.SetActive(false);
            }
            // The playing flag is cleared before the GUI swap and EndPlaying, then the menu bill
            // total and mission progress are updated.
            GameAttribute.gameAttribute.isPlaying = false;
            GUIControllerGP.instance.HideGuiGP();
            GUIControllerGP.instance.ShowGuiMM (true);
            GameController.instace.EndPlaying();
            SettingMaterial.instance.ResetCurve();
            GUIControllerGP.instance.SetTotalBills(GameData.LoadBill());
            GameData.SaveMissionsAttributes();
        }
    }

    //Stops the game and goes back to the main menu
    public void OnClickGPNext ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            // Hides the score camera and the gameplay GUI, then shows the main menu and ends the
            // run, passing true to ShowGuiMM.
            GUIControllerGP.instance.cameraScore.SetActive(false);
            GUIControllerGP.instance.HideGuiGP();
            GUIControllerGP.instance.ShowGuiMM(true);
            GameController.instace.EndPlaying();
        }
    }

    //Replays the game, going through the shop if needed
    public void OnClickGPReplay ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            // With replayWithShop set, it returns to the menu with ShowGuiMM(false). Otherwise it
            // starts a new run straight away, as OnClickMMPlay does.
            if (GUIControllerGP.instance.replayWithShop == true)
            {
                GUIControllerGP.instance.cameraScore.SetActive(false);
                GUIControllerGP.instance.HideGuiGP();
                GUIControllerGP.instance.ShowGuiMM(false);
                GameController.instace.EndPlaying();
            }
            else
            {
                GUIControllerGP.instance.cameraScore.SetActive(false);
                GameController.instace.StartCoroutine(GameController.instace.StartRecording());
                StartCoroutine(GUIControllerGP.instance.Replay());
            }
        }
    }

	public void OnClickGPCoinsx2 ()
	{
		if (PatternSystem.instance.GetLoadingComplete())
		{
			ShopCharacter.instance.buying = true;
			AlleTro.Bridge.buyProduct("com.calvonia.championsridingtrails.doublecoins");
		}
	}

	public void OnClickPackCoins ()
	{
		if (PatternSystem.instance.GetLoadingComplete())
		{
			ShopCharacter.instance.buying = true;

			// These button entries are compared directly with the clicked object, unlike the
			// mission buttons. A click that matches none still leaves buying set but starts no
			// purchase.
			if(UIButton.current.gameObject == GUIControllerGP.instance.buyCoinsButtons[0])
			{				
				AlleTro.Bridge.buyProduct("com.calvonia.championsridingtrails.stackofcoins");
			}
			else if(UIButton.current.gameObject == GUIControllerGP.instance.buyCoinsButtons[1])
			{				
				AlleTro.Bridge.buyProduct("com.calvonia.championsridingtrails.pileofcoins");
			}
			else if(UIButton.current.gameObject == GUIControllerGP.instance.buyCoinsButtons[2])
			{				
				AlleTro.Bridge.buyProduct("com.calvonia.championsridingtrails.vaultofcoins");
			}
		}
	}

	public void OnClickPackBills ()
	{
		if (PatternSystem.instance.GetLoadingComplete())
		{
			ShopCharacter.instance.buying = true;


			// Picks the bill package by which of the three buttons was clicked, with the same
			// product ids the save-me offer uses.
			if(UIButton.current.gameObject == GUIControllerGP.instance.buyBillsButtons[0])
			{
				AlleTro.Bridge.buyProduct("com.calvonia.championsridingtrails.bunchofbucks");
			}
			else if(UIButton.current.gameObject == GUIControllerGP.instance.buyBillsButtons[1])
			{
				AlleTro.Bridge.buyProduct("com.calvonia.championsridingtrails.heapofbucks");
			}
			else if(UIButton.current.gameObject == GUIControllerGP.instance.buyBillsButtons[2])
			{
				AlleTro.Bridge.buyProduct("com.calvonia.championsridingtrails.crateofbucks");
			}
		}
	}

	public void OnClickOpenCoinsAndBills ()
	{
		if (PatternSystem.instance.GetLoadingComplete())
		{
			GUIControllerGP.instance.OpenCoinsAndBills();
		}
	}

	public void OnClickCloseCoinsAndBills ()
	{
		if (PatternSystem.instance.GetLoadingComplete())
		{
			GUIControllerGP.instance.CloseCoinsAndBills();
		}
	}

    public void OnClickOpenOptions ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            GUIControllerGP.instance.OpenOptions();
        }
    }

    public void OnClickCloseOptions ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            GUIControllerGP.instance.CloseOptions();
        }
    }

    public void OnClickDoDailyReward ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            // Grants the daily reward and then closes its panel.
            DailyReward.instance.GiveReward();
            GUIControllerGP.instance.CloseDailyReward();
        }
    }

    public void OnClickOpenMissions ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            GUIControllerGP.instance.OpenMissions();
        }
    }

    public void OnClickCloseMissions ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            GUIControllerGP.instance.CloseMissions();
        }
    }

    public void OnClickOpenDailyMission ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            GUIControllerGP.instance.OpenDailyMission();
        }
    }

    public void OnClickDoDailyMission ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            // Grants the daily mission reward and then refreshes its alert indicator.
            DailyMission.instance.GiveReward();
            GUIControllerGP.instance.UpdateDailyMissionRewardAlert();
        }
    }

    public void OnClickCloseDailyMission ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            GUIControllerGP.instance.CloseDailyMission();
        }
    }

    public void OnClickCloseNews ()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            GUIControllerGP.instance.CloseNews();
        }
    }

    public void OnClickScoreShare()
    {
        // The cast cuts off the fraction. Example: 1234.9 is shared as 1234.
        int distance = (int)GameAttribute.gameAttribute.distance;
        AlleTro.Bridge.startShareIntent("Share your score", "Check out my score! Try to beat my " + distance + " points in #ChampionsRidingTrials3D. Download now! download.example");
    }

    public void OnClickFacebookButton()
    {
        // Opens the native app link if the app is installed, and the web page if not.
        if (GUIControllerGP.instance.facebookInstalled == true)
        {
            AlleTro.Bridge.openUrl("fb://facewebmodal/f?href=https://www.facebook.com/examplestudio");
        }
        else
        {
            AlleTro.Bridge.openUrl("https://www.facebook.com/examplestudio");
        }
        //Verify if the device has internet access, if it has, activate the reward
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            GUIControllerGP.instance.socialNetworkReward = true;
            GUIControllerGP.instance.DisableFacebookButton();
        }
        else
        {
            GUIControllerGP.instance.socialNetworkReward = false;
        }
    }

    public void OnClickTwitterButton()
    {
    	// Same pattern as the Facebook button: the app link if the app is installed, otherwise the
    	// web profile, then the reward is granted based on reachability.
    	if (GUIControllerGP.instance.twitterInstalled == true)
    	{
            AlleTro.Bridge.openUrl("twitter://user?user_id=1000000001");
    	}
    	else
    	{
            AlleTro.Bridge.openUrl("https://twitter.com/examplestudio");
    	}
        //Verify if the device has internet access, if it has, activate the reward
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            GUIControllerGP.instance.socialNetworkReward = true;
            GUIControllerGP.instance.DisableTwitterButton();
    	}
    	else
    	{
            GUIControllerGP.instance.socialNetworkReward = false;
    	}
    }

	public void OnClickGoogleButton()
	{
		// Both branches open the same address, so the installed flag does not change what opens
		// here.
		if (GUIControllerGP.instance.googlePlusInstalled == true)
		{
            AlleTro.Bridge.openUrl("https://plus.google.com/100000000000000000001/posts");
		}
		else
		{
            AlleTro.Bridge.openUrl("https://plus.google.com/100000000000000000001/posts");
		}
        //Verify if the device has internet access, if it has, activate the reward
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            GUIControllerGP.instance.socialNetworkReward = true;
            GUIControllerGP.instance.DisableGooglePlusButton();
    	}
    	else
    	{
            GUIControllerGP.instance.socialNetworkReward = false;
    	}
    }
}
