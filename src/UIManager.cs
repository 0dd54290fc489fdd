/*
 * Drives the game's single UI canvas. It switches panels as the game moves through its states and
 * shows the coin count, the ammo progress, the chapter progress and the daily reward countdown.
 * GameManager, PlayerController and CoinManager push changes through static events, which are
 * subscribed in OnEnable and removed in OnDisable. Buttons wired in the scene call the public
 * methods, and most of those forward to a manager singleton before adjusting panels. Update polls
 * the daily reward timer and the sound settings every frame. StartGame waits for the
 * FinishPreparing state before PlayGame runs.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace _SmashCube
{
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Every field is a scene reference assigned in the inspector; only the two
        /// ProgressController fields are null-checked before use.
        /// </summary>
        [Header("Object References")]
        public GameObject mainCanvas;

        public GameObject characterSelectionUI;
        public GameObject header;
        public GameObject title;
        public Text score;
        public GameObject coinUI;
        public Text bestScore;
        public GameObject newBestScore;
        public GameObject playBtn;

        public GameObject restartBtn;

        public GameObject menuButtons;
        public GameObject dailyRewardBtn;
        public Text dailyRewardBtnText;

        public GameObject rewardUI;

        public GameObject settingsUI;
        public GameObject soundOnBtn;
        public GameObject soundOffBtn;
        public GameObject musicOnBtn;
        public GameObject musicOffBtn;
        public GameObject disableLowerLayerPopup;
        public GameObject supportBtn;
        public GameObject moregamesBtn;
        public GameObject agreemetnUI;

        public GameObject characterSelectorContainer;

        public GameObject mainCanvasContainer;
        public GameObject gameplayUI;
        public GameObject gameoverUI;
        public GameObject nextLevelUI;
        public TransitionCircle transitionEffect;
        public ProgressController ballProgressController;
        public ProgressController chapterProgressController;
        public Text currentLevelText;
        public Button playEditorBtn;
        public InputField levelInputField;
        public Text coinText;
        public Button characterBtn;

        /// <summary>
        /// Puts the canvas into its menu layout: result panels and the character selector are
        /// hidden, then ShowStartUI turns on the title, play button and menu.
        /// </summary>
        private void Start()
        {
            gameoverUI.SetActive(false);
            nextLevelUI.SetActive(false);
            mainCanvasContainer.SetActive(true);
            characterSelectorContainer.SetActive(false);
            // Coin text is filled only outside the scene named LevelEditor; in that scene
            // CoinManager.Instance is not read here.
            if (!SceneManager.GetActiveScene().name.Equals("LevelEditor"))
            {
                coinText.text = CoinManager.Instance.Coins.ToString();
            }
            ShowStartUI();
        }

        void Update()
        {
            // Runs every frame, but only while rewards are enabled and the button is actually
            // visible in the hierarchy, so a hidden button costs nothing.
            if (!DailyRewardController.Instance.disable
                && dailyRewardBtn.activeInHierarchy)
            {
                if (DailyRewardController.Instance.CanRewardNow())
                {
                    dailyRewardBtnText.text = "抽取奖励!";
                }
                else
                {
                    TimeSpan t = DailyRewardController.Instance.TimeUntilReward;
                    // Each component is padded to two digits, so 1 h 5 min 9 s reads 01:05:09.
                    dailyRewardBtnText.text = string.Format("奖励倒计时 {0:00}:{1:00}:{2:00}",
                        t.Hours, t.Minutes, t.Seconds);
                }
            }

            // Keeps the on/off button pairs in step with SoundManager for as long as the settings
            // popup is open.
            if (settingsUI.activeSelf)
            {
                UpdateSoundButtons();
                UpdateMusicButtons();
            }
        }

        /// <summary>
        /// The events are static, so each subscription made here must be matched in OnDisable;
        /// otherwise a disabled or destroyed UIManager would still receive callbacks.
        /// </summary>
        private void OnEnable()
        {
            GameManager.e_GameFinished += GameManager_Finished;
            GameManager.GameStateChanged += GameManager_GameStateChanged;
            PlayerController.e_ProjectileNumberChanged += PlayerController_ProjectileChanged;
            PlayerController.SetDataPlayer += OnSetDataPlayer;
            CoinManager.CoinsUpdated += OnCoinsUpdated;

            PlayerController.FiringProjectile += OnFiringProjectile;
        }

        private void OnDisable()
        {
            GameManager.e_GameFinished -= GameManager_Finished;
            GameManager.GameStateChanged -= GameManager_GameStateChanged;
            PlayerController.e_ProjectileNumberChanged -= PlayerController_ProjectileChanged;
            PlayerController.SetDataPlayer -= OnSetDataPlayer;
            CoinManager.CoinsUpdated -= OnCoinsUpdated;

            PlayerController.FiringProjectile -= OnFiringProjectile;
        }

        //StartGame =====================================================================================

        public void ShowStartUI()
        {
            // Clears any popup and gameplay HUD before showing the menu, so this can be called
            // from any state.
            settingsUI.SetActive(false);
            gameplayUI.SetActive(false);
            disableLowerLayerPopup.SetActive(false);

            title.SetActive(true);
            playBtn.SetActive(true);
            menuButtons.SetActive(true);

            // The daily reward button is shown and hidden here only when GameCount is 0; after
            // that it is shown by ShowGameOverUI.
            if (GameManager.Instance.GameCount == 0)
            {
                ShowDailyRewardBtn();
            }

            // The support button appears on two ad channels and the more-games button on one of
            // those two; on every other channel both stay hidden.
            supportBtn.SetActive(
                SingletonMonoBehaviour<AdManager>.Instance.channel == ChannelType.ChannelType_Oppo ||
                SingletonMonoBehaviour<AdManager>.Instance.channel == ChannelType.ChannelType_Vivo);
            moregamesBtn.SetActive(SingletonMonoBehaviour<AdManager>.Instance.channel == ChannelType.ChannelType_Oppo);
        }

        public void HideStartUI()
        {
            title.SetActive(false);
            playBtn.SetActive(false);
            menuButtons.SetActive(false);

            if (GameManager.Instance.GameCount == 0)
            {
                dailyRewardBtn.SetActive(false);
            }
        }

        /// <summary>
        /// Hides every menu element, including the daily reward button, whatever GameCount is.
        /// </summary>
        public void ShowGameUI()
        {
            title.SetActive(false);
            playBtn.SetActive(false);
            menuButtons.SetActive(false);
            dailyRewardBtn.SetActive(false);

            supportBtn.SetActive(false);
            moregamesBtn.SetActive(false);
        }

        /// <summary>
        /// Unlike ShowStartUI, this shows the daily reward button regardless of GameCount, still
        /// subject to the disable flag.
        /// </summary>
        public void ShowGameOverUI()
        {
            title.SetActive(false);
            playBtn.SetActive(false);
            menuButtons.SetActive(true);
            settingsUI.SetActive(false);

            ShowDailyRewardBtn();
        }

        //Update UI =================================================================
        private void OnFiringProjectile(bool isFiring)
        {
            // Blocks opening the character selector while a projectile is in flight.
            characterBtn.interactable = !isFiring;
        }

        /// <summary>
        /// Ignores the amount passed in and reads the current total from CoinManager.
        /// </summary>
        private void OnCoinsUpdated(int amount)
        {
            coinText.text = CoinManager.Instance.Coins.ToString();
        }

        /// <summary>
        /// Only three states change the UI here; any other state is ignored.
        /// </summary>
        private void GameManager_GameStateChanged(GameState newState, GameState old)
        {
            switch (newState)
            {
                case GameState.Prepare:
                    //pull the black circle off screen
                    transitionEffect.OffScreen();
                    break;

                case GameState.FinishPreparing:
                    transitionEffect.OnScreen();
                    break;

                case GameState.Playing:
                    // Entering Playing re-enables in-game input, resyncs chapter progress, and
                    // hides the menu.
                    GameManager.Instance.UnlockIngameInteraction();
                    UpdateChapterProgress();
                    ShowGameUI();
                    break;
            }
        }

        /// <summary>
        /// WaitUntil re-checks the state once per frame, so PlayGame cannot run before preparation
        /// finishes.
        /// </summary>
        IEnumerator CR_WaitToPlayAtStart()
        {
            // wait until waiting ends
            yield return new WaitUntil(
                () => GameManager.Instance.GameState == GameState.FinishPreparing
            );

            //Init chapter progress
            if (chapterProgressController != null && GameManager.Instance.GroupLevelIntoChapter)
            {
                // The chapter bar is sized to the number of levels per chapter before the first
                // UpdateChapterProgress call sets its value.
                chapterProgressController.Init(GameManager.Instance.LevelNumberInChapter);
            }

            PlayGame();
        }

        /// <summary>
        /// Sizes the ammo bar from the player's maximum bullet count; later changes arrive through
        /// PlayerController_ProjectileChanged.
        /// </summary>
        private void OnSetDataPlayer(int maxBulletAmount)
        {
            if (ballProgressController != null)
            {
                ballProgressController.Init(maxBulletAmount);
            }
        }

        private void PlayerController_ProjectileChanged(int number)
        {
            if (ballProgressController != null)
            {
                ballProgressController.UpdateProgress(number);
            }
        }

        /// <summary>
        /// Both outcomes hide the HUD and selector; a win opens the next-level panel and a loss the
        /// game-over panel, then the menu comes back.
        /// </summary>
        private void GameManager_Finished(bool hasWon)
        {
            gameplayUI.SetActive(false);
            characterSelectorContainer.SetActive(false);
            if (hasWon)
            {
                nextLevelUI.SetActive(true);
            }
            else
            {
                gameoverUI.SetActive(true);
            }
            ShowGameOverUI();

            UpdateChapterProgress();
        }

        private void UpdateChapterProgress()
        {
            if (chapterProgressController != null && GameManager.Instance.GroupLevelIntoChapter)
            {
                // Position within the current chapter: for example, with 5 levels per chapter,
                // CurrentLevel 7 and CurrentChapter 1 give 7 + 1 - 5 = 3.
                chapterProgressController.UpdateProgress(GameManager.Instance.CurrentLevel + 1 -
                    GameManager.Instance.CurrentChapter * GameManager.Instance.LevelNumberInChapter);
            }
        }

        //UI EVENT LISTENER =============================================================================

        public void PlayGame()
        {
            // Static call, unlike the instance calls used by RestartGame and NextLevel.
            GameManager.PlayGame();
            UsePlayUI();
        }

        /// <summary>
        /// RestartGame, NextLevel and PlayGame all finish with UsePlayUI, so the result panels
        /// close and the level label is refreshed.
        /// </summary>
        public void RestartGame()
        {
            GameManager.Instance.RestartGame(0f);
            UsePlayUI();
        }

        public void NextLevel()
        {
            GameManager.Instance.GoToNextLevel();
            UsePlayUI();
        }

        public void PlayLevel()
        {
            // The field holds a one-based number and GoToLevel takes it minus one, so "12" becomes
            // 11; int.Parse throws on empty or non-numeric text.
            int currentLevel = int.Parse(levelInputField.text) - 1;
            GameManager.Instance.GoToLevel(currentLevel);
        }

        /// <summary>
        /// Swaps any result panel for the HUD and labels it with a one-based chapter or level
        /// number, depending on GroupLevelIntoChapter.
        /// </summary>
        private void UsePlayUI()
        {
            gameoverUI.SetActive(false);
            gameplayUI.SetActive(true);
            nextLevelUI.SetActive(false);

            //Set current level
            if (GameManager.Instance.GroupLevelIntoChapter)
            {
                currentLevelText.text = "章节 " + (GameManager.Instance.CurrentChapter + 1);
            }
            else
            {
                currentLevelText.text = "关卡 " + (GameManager.Instance.CurrentLevel + 1);
            }
        }

        /// <summary>
        /// Input is locked while the whole main canvas is hidden; CloseCharacterSelector reverses
        /// both steps.
        /// </summary>
        public void OpenCharacterSelector()
        {
            GameManager.Instance.LockIngameInteraction();
            characterSelectorContainer.SetActive(true);
            mainCanvas.SetActive(false);
        }

        public void CloseCharacterSelector()
        {
            GameManager.Instance.UnlockIngameInteraction();
            characterSelectorContainer.SetActive(false);
            mainCanvas.SetActive(true);
        }

        /// <summary>
        /// Returns at once; the coroutine performs the actual start once preparation is done.
        /// </summary>
        public void StartGame()
        {
            StartCoroutine(CR_WaitToPlayAtStart());
        }

        public void PlayButtonSound()
        {
            SoundManager.Instance.ButtonClickSound();
        }

        /// <summary>
        /// The blocker under the popup stops clicks reaching the menu behind it; HideSettingPopup
        /// removes both.
        /// </summary>
        public void ShowSettingPopup()
        {
            disableLowerLayerPopup.SetActive(true);
            settingsUI.SetActive(true);
        }

        public void HideSettingPopup()
        {
            disableLowerLayerPopup.SetActive(false);
            settingsUI.SetActive(false);
        }

        /// <summary>
        /// Only the input blocker is toggled here.
        /// </summary>
        public void ShowStoreUI()
        {
            disableLowerLayerPopup.SetActive(true);
        }

        public void HideStoreUI()
        {
            disableLowerLayerPopup.SetActive(false);
        }

        /// <summary>
        /// Exactly one button of each pair is active, reflecting the current mute state.
        /// </summary>
        private void UpdateSoundButtons()
        {
            if (SoundManager.Instance.IsSoundOff())
            {
                soundOnBtn.SetActive(false);
                soundOffBtn.SetActive(true);
            }
            else
            {
                soundOnBtn.SetActive(true);
                soundOffBtn.SetActive(false);
            }
        }

        private void UpdateMusicButtons()
        {
            if (SoundManager.Instance.IsMusicOff())
            {
                musicOffBtn.SetActive(true);
                musicOnBtn.SetActive(false);
            }
            else
            {
                musicOffBtn.SetActive(false);
                musicOnBtn.SetActive(true);
            }
        }

        /// <summary>
        /// The displayed buttons change on the next Update while settings are open, not in this
        /// call.
        /// </summary>
        public void ToggleSound()
        {
            SoundManager.Instance.ToggleSound();
        }

        public void ToggleMusic()
        {
            SoundManager.Instance.ToggleMusic();
        }

        public void RateApp()
        {
            Utilities.RateApp();
        }

        public void OpenTwitterPage()
        {
            Utilities.OpenTwitterPage();
        }

        public void OpenFacebookPage()
        {
            Utilities.OpenFacebookPage();
        }

        public void WatchRewardedAd()
        {
        }

        private void OnCompleteRewardedAdToEarnCoins()
        {
        }

        /// <summary>
        /// Does nothing while the timer is still running; otherwise the reward is drawn, shown, and
        /// the timer restarted.
        /// </summary>
        public void GrabDailyReward()
        {
            if (DailyRewardController.Instance.CanRewardNow())
            {
                var reward = DailyRewardController.Instance.GetRandomReward();
                // Integer division followed by multiplication rounds down to a multiple of 5: 23 /
                // 5 = 4, and 4 * 5 = 20.
                reward /= 5;
                reward *= 5;
                ShowRewardUI(reward);
                DailyRewardController.Instance.ResetNextRewardTime();
            }
        }

        /// <summary>
        /// Requires a RewardUIController on the rewardUI object.
        /// </summary>
        public void ShowRewardUI(int reward)
        {
            rewardUI.SetActive(true);
            rewardUI.GetComponent<RewardUIController>().Reward(reward);
        }

        public void HideRewardUI()
        {
            rewardUI.GetComponent<RewardUIController>().Close();
        }

        private void ShowDailyRewardBtn()
        {
            // With the controller's disable flag set the button is never shown, so the countdown
            // in Update never runs.
            if (!DailyRewardController.Instance.disable)
            {
                dailyRewardBtn.SetActive(true);
            }
        }

        public void EndGame()
        {
        }

        //UI EVENT LISTENER =============================================================================

        private void Reset()
        {
            // Unity calls Reset in the editor when the component is added or reset, and this puts
            // the listed objects into a hidden default layout.
            mainCanvas.SetActive(true);
            characterSelectionUI.SetActive(false);
            header.SetActive(false);
            title.SetActive(false);
            score.gameObject.SetActive(false);
            newBestScore.SetActive(false);
            playBtn.SetActive(false);
            menuButtons.SetActive(false);
            dailyRewardBtn.SetActive(false);
            settingsUI.SetActive(false);
        }

        public void OnOpeningFinished()
        {
            // Starts the splash and looping banner ads before the game is initialised.
            SingletonMonoBehaviour<AdManager>.Instance.PlaySplash(null);

            SingletonMonoBehaviour<AdManager>.Instance.PlayLoopBanner();

            // GetInt returns 0 when the key is absent, so on that channel the agreement panel
            // shows until "firstgame" is stored as non-zero, and InitializeGame is not called
            // here.
            if(SingletonMonoBehaviour<AdManager>.Instance.channel == ChannelType.ChannelType_Vivo && PlayerPrefs.GetInt("firstgame") == 0)
            {
                agreemetnUI.SetActive(true);
            }
            else
                GameManager.Instance.InitializeGame();
        }

        public void MoreGames()
        {
            SingletonMonoBehaviour<AdManager>.Instance.MoreGames();
        }
    }
}
