// The objects every scene holds (camera, the kept fade and sound objects, the EventSystem) and the
// WindowManager with its dialog prefabs, built in code as the scene and prefab files would hold them.
using System.Collections.Generic;
using Game.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

namespace Host
{
    public static class Common
    {
        /// <summary>
        /// "Main Camera" (Camera); the kept TransitionEffects (own canvas, not named "Canvas"; an Image with Fade)
        /// and SoundManager (SoundData; BGM, ME and SE sources); the EventSystem with its InputSystemUIInputModule and UINavigationSoundController.
        /// TransitionEffects and SoundManager are in every scene: their SingletonDontDestroy drops later copies.
        /// </summary>
        public static void SceneBasics()
        {
            Build.Obj("Main Camera", null, typeof(Camera));

            GameObject transition = Build.UI("TransitionEffects", null, typeof(Canvas));
            Image image = Build.Image("FadeImage", transition.transform);
            image.gameObject.AddComponent<Fade>();
            // The screen starts covered; the scene's first fade-in uncovers it.
            image.color = TransitionEffects.BlackColor;
            TransitionEffects effects = transition.AddComponent<TransitionEffects>();
            effects.Canvas = transition.GetComponent<Canvas>();
            effects.Image = image;

            GameObject sound = Build.Obj("SoundManager", null);
            SoundManager soundManager = sound.AddComponent<SoundManager>();
            soundManager.SoundData = Assets.Load<SoundData>("SoundData");
            soundManager.BgmAudioSource = Build.Obj("BGM", sound.transform, typeof(AudioSource)).GetComponent<AudioSource>();
            soundManager.MeAudioSource = Build.Obj("ME", sound.transform, typeof(AudioSource)).GetComponent<AudioSource>();
            soundManager.SEAudioSources = new List<AudioSource>();
            for (int i = 0; i < 4; i++)
                soundManager.SEAudioSources.Add(Build.Obj("SE", sound.transform, typeof(AudioSource)).GetComponent<AudioSource>());

            Build.Obj("EventSystem", null, typeof(EventSystem), typeof(InputSystemUIInputModule), typeof(UINavigationSoundController));
        }

        /// <summary>A WindowManager with its prefabs: battle log, alert, confirm and timed confirm.</summary>
        public static WindowManager WindowManager()
        {
            WindowManager manager = Build.Obj("WindowManager", null).AddComponent<WindowManager>();
            manager.PrefabBattleLog = BattleLog();
            manager.PrefabAlert = Alert();
            manager.PrefabConfirm = Confirm<ConfirmDialog>("ConfirmDialog");
            GameObject confirmTL = Confirm<ConfirmDialogTL>("ConfirmDialogTL");
            ConfirmDialogTL timed = confirmTL.GetComponent<ConfirmDialogTL>();
            timed.TextTime = Build.Text("TextTime", confirmTL.transform.Find("Panel"));
            // ConfirmTL sets no texts: the continue question and its answers are the prefab's own.
            timed.Label.text = "\n\nコンティニューしますか?";
            timed.SetButtonText("はい", " いいえ");
            manager.PrefabConfirmTL = confirmTL;
            return manager;
        }

        /// <summary>The dialogs' animator: SetBool("Open", true) plays "FadeIn", false plays "FadeOut".</summary>
        static RuntimeAnimatorController DialogController()
        {
            return new RuntimeAnimatorController { name = "Dialog" }
                .State("Closed", 0f).State("FadeIn", 0.15f).State("FadeOut", 0.15f)
                .Bool("Open", true, "FadeIn").Bool("Open", false, "FadeOut");
        }

        /// <summary>A dialog root (hidden by WindowBase.Awake) with its animator, a panel and the label.</summary>
        static T Dialog<T>(string name, string panelName) where T : WindowBase
        {
            GameObject root = UnityPlayer.CreatePrefab(name, typeof(RectTransform), typeof(Animator));
            Animator animator = root.GetComponent<Animator>();
            animator.runtimeAnimatorController = DialogController();
            GameObject panel = Build.UI(panelName, root.transform);
            T dialog = root.AddComponent<T>();
            dialog.Animator = animator;
            dialog.Panel = panel;
            dialog.Label = Build.Text("Label", panel.transform);
            return dialog;
        }

        /// <summary>A button with a child "Text" whose EventTrigger closes the dialog on Submit or click.</summary>
        static GameObject DialogButton(string name, Transform parent, WindowBase dialog)
        {
            GameObject button = Build.UI(name, parent, typeof(Button), typeof(EventTrigger));
            Build.Text("Text", button.transform);
            EventTrigger trigger = button.GetComponent<EventTrigger>();
            foreach (EventTriggerType type in new[] { EventTriggerType.Submit, EventTriggerType.PointerClick })
            {
                EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
                entry.callback.AddPersistentListener(dialog, "Close");
                trigger.triggers.Add(entry);
            }
            return button;
        }

        /// <summary>AlertDialog: the frame button (focused when there is no close button) and the close button both close it.</summary>
        static GameObject Alert()
        {
            AlertDialog alert = Dialog<AlertDialog>("AlertDialog", "AlertPanel");
            Transform panel = alert.Panel.transform;
            GameObject close = DialogButton("CloseButton", panel, alert);
            alert.FrameButton = DialogButton("FrameButton", panel, alert);
            alert.CloseButton = close;
            alert.FirstSelected = close;
            return alert.gameObject;
        }

        /// <summary>ConfirmDialog(TL): "Button1" (yes) and "Button2" (no) side by side; the answer is the one selected on closing.</summary>
        static GameObject Confirm<T>(string name) where T : ConfirmDialog
        {
            T confirm = Dialog<T>(name, "Panel");
            Transform panel = confirm.Panel.transform;
            GameObject button1 = DialogButton("Button1", panel, confirm);
            GameObject button2 = DialogButton("Button2", panel, confirm);
            button1.transform.localPosition = new Vector3(-40, -40, 0);
            button2.transform.localPosition = new Vector3(40, -40, 0);
            confirm.Button1 = button1;
            confirm.Button2 = button2;
            confirm.FirstSelected = button1;
            return confirm.gameObject;
        }

        /// <summary>A battle-log line: root with a child "Text"; its 2 s clip ends with an event calling RootAnimation.Destroy.</summary>
        static GameObject BattleLog()
        {
            GameObject root = UnityPlayer.CreatePrefab("BattleLog", typeof(RectTransform), typeof(RootAnimation), typeof(Animator));
            root.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = "BattleLog" }.State("Show", 2f).Event("Show", "Destroy");
            Build.Text("Text", root.transform);
            return root;
        }
    }
}
