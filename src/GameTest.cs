/*
 * Sets up a test map with one actor and lets the player move it cell by cell with the Player/Move
 * action while the camera follows. Init places the actor, centres the camera and blacks out the
 * screen. MainCoroutine fades in and turns the actor, then reads movement input on each Main pass.
 * LateUpdate keeps the camera centred on the actor after movement each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class GameTest : GameLoop
{
    public enum Phase {
      Start,
      Main,
      End
    }

    [SerializeField] public AutoTilemap autoTilemap;
    [SerializeField]  public Actor actor;
    [SerializeField] public ScreenEffects screenEffects;
     public PlayerVisibility visibility;
    [SerializeField] public GameObject actorPrefab;
    
    public Phase _phase;
    public override void Init()
    {        
        base.Init();
        // The tilemap is assigned through the Actor type, so all actors share it. It is set before
        // this actor is initialised and placed at cell (3, -3).
        Actor.AutoTilemap = autoTilemap;

        actor.Init();       
        actor.Place(new Vector3Int(3, -3, 0), 0);
        actor.HasThroughable = true;

        visibility = new PlayerVisibility(screenEffects);

        {
            // Centres the camera on the actor now so the first frame is already right before
            // LateUpdate takes over. The camera's own z is kept.
            Camera camera = Camera.main;
            Vector3 actorPosition = actor.transform.position;
            camera.transform.position = new Vector3(actorPosition.x, actorPosition.y, camera.transform.position.z);
        }
        this._phase = Phase.Start;

        TransitionEffects.Instance.Blackout();
    }

    void LateUpdate(){
        Camera camera = Camera.main;
        Vector3 actorPosition = actor.transform.position;
        camera.transform.position = new Vector3(actorPosition.x, actorPosition.y, camera.transform.position.z);
    }   

    
    protected override IEnumerator MainCoroutine()
    {
        switch (this._phase)
            {
                case Phase.Start: 
                    yield return new WaitForSeconds(0.5f); 
                    yield return TransitionEffects.Instance.FadeInCoroutine(0.4f);
                    yield return new WaitForSeconds(0.5f); 
                    actor.Rotation(3,0.25f);
                    this._phase = Phase.Main; 
                    break;
                case Phase.Main:
                    if (actor)Move();
                    break;
            }
    }

    /// <summary>
    /// Ignores input while the actor is still moving, so holding the direction gives one grid step
    /// per completed move. The same direction sets both the facing and the step.
    /// </summary>
    public void Move(){
        InputAction action = InputSystem.actions.FindActionMap("Player").FindAction("Move");

        if (action.IsPressed()){
            if (actor.IsMoving) return;
            Vector2 inputDirect = action.ReadValue<Vector2>();
            actor.SpriteDirect = Actor.GetDirection(inputDirect);
            actor.GridMove(Actor.GetDirection(inputDirect));
        }
    }
}
