/*
 * Drives the menu shown after the title. It labels the menu buttons according to whether continue
 * data exists in the save, then runs three phases: Start fades in and unblocks input, Main turns
 * Submit or Cancel into a destination, and End fades out and leaves. Destinations are either real
 * scene loads or switches between prefab screens through PrefabSceneManager. The UI stays blocked
 * from Init until Start finishes, and again from the moment a choice is made. Pressing the second
 * button while continue data exists deletes that data and reruns Start in place, so the buttons
 * are rebuilt from the save, which now has no continue data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameSelect : GameLoop
{
    public enum MenuPhase {
      Start,
      Main,
      End
    }

    /// <summary>
    /// Current step of SelectCorutine. Init sets it to Start, and so does End after the continue
    /// data is deleted.
    /// </summary>
    private MenuPhase _menuPhase;
    /// <summary>
    /// Destination chosen in Main and read in End. An empty string means no known button was
    /// selected, so the phase stays Main.
    /// </summary>
    private string nextSceneName;

    GameObject menuPanel;
    public GameObject MenuPanel{ get{ return menuPanel; } set{ menuPanel = value; } }
    GameObject massagePanel;
    public GameObject MassagePanel{ get{ return massagePanel; } set{ massagePanel = value; } }
    GameObject massageText;
    public GameObject MassageText{get{ return massageText; }set{ massageText = value;}}
    Game.Data.RestartData restartData;//つづきから用のデータ 不一致の場合はnullになる。新ゲーム初起動時はnullになる
    /// <summary>
    /// Reflects the value last read by UpdateMenuButton, not the save file at the time of the call.
    /// </summary>
    bool HasRestartData() { 
        if (restartData != null){
            return true;
        }
        return false;
    }
    /// <summary>
    /// Returns MenuPanel's direct children in hierarchy order. UpdateMenuButton indexes the first
    /// two, so the panel needs at least two, and their order must match the names SelectButton1 and
    /// SelectButton2 used in Main.
    /// </summary>
    List<GameObject> MenuButtons() {
        List<GameObject> gameObjects = new List<GameObject>();
        foreach(Transform tr in menuPanel.transform){
            gameObjects.Add(tr.gameObject);
        }
        return gameObjects;
    }
    public override void Init()
    {
        base.Init();
        // Input is blocked before anything else, so nothing is taken until the Start phase has
        // faded in.
        PrefabSceneManager<SelectSceneManager.SelectScenesKind>.instance.BlockUI();

        MenuPanel = transform.Find("MenuPanel").gameObject;
        MassagePanel = transform.Find("MassagePanel").gameObject;
        MassageText = MassagePanel.transform.Find("Text").gameObject;

        // The screen starts covered in white, and FadeInCoroutine in the Start phase reveals it.
        TransitionEffects.Instance.Whiteout();
        
        _menuPhase = MenuPhase.Start;
        
        UpdateMenuButton();
        
    }

    /// <summary>
    /// Reads RestartData into restartData, then sets the label and message of the first two
    /// buttons. With data, button 0 resumes and button 1 restarts after deleting the data. Without
    /// data, button 0 starts a game, button 1 opens the shop, and both show their default messages.
    /// The first button is then selected so Submit has a target.
    /// </summary>
    private void UpdateMenuButton(){

        List<GameObject> gameObjects = MenuButtons();
        QuickSave quickSave = new QuickSave();
        // TryRead assigns restartData through the out parameter whether or not it succeeds, so a
        // value left from an earlier call is always replaced here.
        if (quickSave.TryRead<Game.Data.RestartData>("savedata", "RestartData", out this.restartData)){//セーブデータあり
            gameObjects[0].transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text = "つづきから";
            gameObjects[0].GetComponent<ButtonEvent>().MessageShowEvent.InputText = "ちゅうだんしたデータから\n\nゲームを さいかいします"; 
            gameObjects[1].GetComponent<ButtonEvent>().MessageShowEvent.InputText = "ちゅうだんデータを けして\n\nさいしょから はじめます"; 
            gameObjects[1].transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text = "はじめから";
        }else{//セーブデータなし
            gameObjects[0].transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text = "はじめから";

            ButtonEvent buttonEvent = gameObjects[0].GetComponent<ButtonEvent>();
            buttonEvent.MessageShowEvent.InputText = buttonEvent.MessageShowEvent.DefalutText;

            gameObjects[1].transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text = "ショップ"; 

            buttonEvent = gameObjects[1].GetComponent<ButtonEvent>();
            buttonEvent.MessageShowEvent.InputText = buttonEvent.MessageShowEvent.DefalutText;
        }
        EventSystem.current.SetSelectedGameObject(gameObjects[0]);
    }
    /// <summary>
    /// Each call runs one pass of SelectCorutine for the current phase.
    /// </summary>
    protected override IEnumerator MainCoroutine()
    {
        yield return SelectCorutine();
    }

    /// <summary>
    /// Start and End run their whole sequence in one pass. Main only checks this frame's input, so
    /// a choice is picked up on the pass where Submit or Cancel was pressed. Every pass ends by
    /// waiting one frame.
    /// </summary>
    protected IEnumerator SelectCorutine(){

        switch (this._menuPhase)
            {
                case MenuPhase.Start: 
                    yield return new WaitForSeconds(0.25f); 
                    // GameShopping stops the music before switching back here, so the title track
                    // restarts in that case. Music that is already playing is left running.
                    if (!SoundManager.Instance.IsPlayingBGM()){
                        SoundManager.Instance.PlayBGM("タイトル");
                    }
                    yield return TransitionEffects.Instance.FadeInCoroutine(0.1f);
                    _menuPhase = MenuPhase.Main; 
                    // Input is released only after the fade-in and the phase change, so a Submit
                    // during the fade is not acted on.
                    PrefabSceneManager<SelectSceneManager.SelectScenesKind>.instance.UnBlockUI();
                    break;
                
                case MenuPhase.Main:
                    // The selected object is looked up by name, so the button GameObjects must
                    // keep the names SelectButton1 to SelectButton4. With nothing selected, Submit
                    // does nothing.
                    if (InputSystem.actions.FindAction("UI/Submit").WasPressedThisFrame() && EventSystem.current.currentSelectedGameObject) {
                        GameObject selected = EventSystem.current.currentSelectedGameObject;
                        nextSceneName = "";
                        switch (selected.name){
                            case "SelectButton1":
                                nextSceneName = "MainScene";
                                break;
                            case "SelectButton2":
                                // With continue data, the data is deleted and the choice is routed
                                // through SelectScene. End handles that by rerunning Start in
                                // place rather than loading a scene.
                                if (HasRestartData()){
                                    new QuickSave().Delete("savedata", "RestartData");
                                    nextSceneName = "SelectScene";
                                }else{
                                    nextSceneName = "ShopScene";
                                }
                                break;
                            case "SelectButton3":
                                //goto Encyclopedia
                                 nextSceneName = "EncyclopediaScene";
                                break;
                            case "SelectButton4":
                                nextSceneName = "ConfigScene";
                                break;
                        }
                        // Only a recognised button name advances to End.
                        if (nextSceneName != "") _menuPhase = MenuPhase.End;
                        PrefabSceneManager<SelectSceneManager.SelectScenesKind>.instance.BlockUI();
                    }else  if (InputSystem.actions.FindAction("UI/Cancel").WasPressedThisFrame()) {

                        // Cancel works even with nothing selected and always returns to the title
                        // scene.
                        SoundManager.Instance.PlaySE("セレクト1");
                        PrefabSceneManager<SelectSceneManager.SelectScenesKind>.instance.BlockUI();
                        _menuPhase = MenuPhase.End;
                        nextSceneName = "TitleScene";
                    }
                    
                    break;
                case MenuPhase.End:
                    AsyncOperation asyncOperation;
                    // TitleScene and MainScene are real scene loads. SelectScene restarts this
                    // menu, and the others switch prefab screens under the same
                    // PrefabSceneManager.
                    switch (nextSceneName)
                    {//シーン遷移
                        case "TitleScene":
                        case "MainScene":
                            yield return new WaitForSeconds(0.1f);
                            // Loading starts before the fade so the two overlap. Activation is
                            // held back so the new scene does not replace this one partway through
                            // the fade.
                            asyncOperation = SceneManager.LoadSceneAsync(nextSceneName);
                            asyncOperation.allowSceneActivation = false;
                            yield return TransitionEffects.Instance.FadeOutCoroutine(0.15f, TransitionEffects.WhiteColor);
                            
                             SoundManager.Instance.StopBGM();
                            // While activation is disabled, Unity holds progress at 0.9, so this
                            // waits for loading to finish without waiting on isDone, which cannot
                            // become true yet.
                            yield return new WaitUntil(() => asyncOperation.progress >= 0.9f);

                            // 実際のシーン切り替えを許可
                            asyncOperation.allowSceneActivation = true;

                            // 次のシーンが完全に読み込まれるまで待機
                            yield return new WaitUntil(() => asyncOperation.isDone);
                
                            // 次のシーンのスタートする
                            break;
                        case "SelectScene":
                            yield return new WaitForSeconds(0.1f);
                            yield return TransitionEffects.Instance.FadeOutCoroutine(0.15f, TransitionEffects.WhiteColor);
                            // Going back to Start fades in again and unblocks input.
                            // UpdateMenuButton rereads the save, which now has no continue data,
                            // so the buttons switch to their no-data labels.
                            _menuPhase = MenuPhase.Start; 
                            UpdateMenuButton();
                            break;    
                        case "ShopScene":
                            yield return new WaitForSeconds(0.1f);
                            yield return TransitionEffects.Instance.FadeOutCoroutine(0.15f, TransitionEffects.WhiteColor);
                            // The fade-out finishes before the screen is swapped, so the switch is
                            // hidden behind white.
                            PrefabSceneManager<SelectSceneManager.SelectScenesKind>.Instance.SelectScene(SelectSceneManager.SelectScenesKind.Shop);
                            break;  
                        case "EncyclopediaScene":
                            yield return new WaitForSeconds(0.1f);
                            yield return TransitionEffects.Instance.FadeOutCoroutine(0.15f, TransitionEffects.WhiteColor);
                            PrefabSceneManager<SelectSceneManager.SelectScenesKind>.Instance.SelectScene(SelectSceneManager.SelectScenesKind.Encyclopedpedia);
                            break;  
                        case "ConfigScene":
                            yield return new WaitForSeconds(0.1f);
                            yield return TransitionEffects.Instance.FadeOutCoroutine(0.15f, TransitionEffects.WhiteColor);
                            PrefabSceneManager<SelectSceneManager.SelectScenesKind>.Instance.SelectScene(SelectSceneManager.SelectScenesKind.Config);
                            break;  
                    }   
                    break;
            }
            yield return null;

    }
  
}
