using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Core;
using Core.Audio;
using Core.Utils;

public abstract class Cannon : PlinkoCore.PlinkoBaseBehaviour, Ball.IDelegate
{
	public interface IDelegate
	{
		int GetTotalBallCount();
	}

	private const int   MAX_SIMULATED_COLLISIONS 	   = 2;
	private const float LINE_RENDERED_ALT_WIDTH        = 0.15f;
	private const float TOUCH_PERCENTAGE_UP_SCREEN     = 0.05f;

	[SerializeField] protected Transform[]		 m_spawnPos;
	[SerializeField] protected GameObject 		 m_prefabBallToSimulate;
	[SerializeField] private   GameObject 		 m_prefabBounceBall;
	[SerializeField] private   LayerMask  		 m_ballLayerMask;
	[SerializeField] private   float      		 m_fireDelay;
	[SerializeField] protected float      		 m_fireForce;
	[SerializeField] private   float	  		 m_minRotate;
	[SerializeField] private   float 	  		 m_maxRotate;
	[SerializeField] private   LineRenderer[]	 m_lineRenderer;
	[SerializeField] protected TextMeshPro		 m_text;
	[SerializeField] protected int[]			 m_arcLengths;
	[SerializeField] protected int				 m_arcBounces;
	[SerializeField] protected Transform		 m_rotationRoot;
	[SerializeField] protected GameObject		 m_prefabBallToFire;
	[SerializeField] protected Material			 m_alternativeMaterial;
	[SerializeField]
	protected int								 m_aimHistorySize = 5;

	private int				m_currentBounceBallIndex = -1;
	private bool			m_didFingerDown;
	private List<Ball>		m_balls;
	private List<GameObject> m_bounceBallsList;
	protected int			m_simulatedCollisions;
	protected int			m_loadedBallsCount;
	protected IDelegate		m_delegate;
	protected int			m_stepsToFinishSimulation = -1;
	private GameObject		m_bounceBall;
	private List<ArcLinePoints> m_arcLines;
	protected bool			m_hasCannonFired;
	protected Transform		m_ballContainer;
	protected Queue<Vector3> m_aimHistory;

	public abstract bool ShouldSpecialCannonBeRemoved ();
	public abstract CannonController.CannonType GetCannonType();

	protected override void Awake ()
	{
		base.Awake ();

		Input.multiTouchEnabled = false;

		SetAimHistorySize(m_aimHistorySize);

		m_balls = new List<Ball> ();

		m_arcLines = new List<ArcLinePoints> ();

		CreateArcLines ();

		m_bounceBallsList = new List<GameObject>();


		SetBallToFireFromTheme ();
		m_ballContainer = MonoSingleton<GameManager>.Instance.GetBallTransform ();


		m_aimHistory = new Queue<Vector3> ();
	}

	protected void SetBallToFireFromTheme ()
	{
		BallThemeAccessor ballToFire = (BallThemeAccessor)MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory("ball");
		m_prefabBallToFire = ballToFire.ball;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy ();

		if( m_bounceBall != null )
		{
			Destroy( m_bounceBall );
		}
	}

	// Sets up the class that stores the points for each cannon arc
	private void CreateArcLines()
	{
		for( int i = 0; i < m_spawnPos.Length; ++i )
		{
			m_arcLines.Add (new ArcLinePoints ());
		}
	}

	// Called from the cannon parent to give it the required data it needs to work 
	public void Initialise( IDelegate myDelegate, int gameBalls )
	{	
		m_delegate        = myDelegate;
		m_loadedBallsCount   = gameBalls;
		
		m_text.text = gameBalls.ToString();
	}

	protected override void AddEventHandlers ()
	{
		base.AddEventHandlers ();

		GameEvents.TutorialUpdateArc += ArcPosUpdate;

		GameEvents.TutorialFireArc += TutorialArcFire;

		UIEvents.XPRewardEquip += HandleXPRewardEquip;
	}

	protected override void RemoveEventHandlers ()
	{
		base.RemoveEventHandlers ();

		GameEvents.TutorialUpdateArc -= ArcPosUpdate;

		GameEvents.TutorialFireArc -= TutorialArcFire;

		UIEvents.XPRewardEquip -= HandleXPRewardEquip;
	}

	void HandleXPRewardEquip (string category)
	{
		if( category == "ball" )
		{
			SetBallToFireFromTheme();
		}
	}

	protected void ClearAllArcLines()
	{
		foreach( ArcLinePoints arcLine in m_arcLines )
		{
			arcLine.m_arcLinePoints = null;
		}
	}

	// Called to fire all the balls!
	protected virtual void Fire ()
	{
		m_hasCannonFired = true;

		m_aimHistory.Clear ();

		RemoveAllBounceBalls ();

		// Clear the arc lines
		ClearAllArcLines ();

		int ballCount = m_delegate.GetTotalBallCount ();

		for( int i = 0; i < ballCount; ++i )
		{
			StartCoroutine( CreateBall( i ));
		}

		// Stop player interaction
		MonoSingleton<GameManager>.Instance.
			SetCannonInteractionAllowed(false);

		// Let anyone know
		GameEvents.SendCannonFiredEvent();
	}

	public GameObject GetNextBounceBall()
	{
		GameObject bounceBall = null;

		m_currentBounceBallIndex++;

		// If current index is >= the count, it needs to create another one!
		if( m_currentBounceBallIndex >= m_bounceBallsList.Count )
		{
			if( m_bounceBall == null )
			{
				bounceBall = Instantiate( m_prefabBounceBall );
			}
			else
			{
				bounceBall = m_bounceBall;
			}

			m_bounceBallsList.Add( bounceBall );
		}
		else
		{
			bounceBall = m_bounceBallsList[m_currentBounceBallIndex];
			bounceBall.SetActive( true );
		}

		return bounceBall;
	}

	public void RemoveAllBounceBalls()
	{
		if( m_bounceBallsList != null )
		{
			foreach( GameObject ball in m_bounceBallsList )
			{
				ball.SetActive( false );
			}

			m_currentBounceBallIndex = -1;
		}
	}

	public void SetupForNextLevel ()
	{
		m_loadedBallsCount = m_delegate.GetTotalBallCount ();

		m_text.text = m_loadedBallsCount.ToString();
	}

	public virtual IEnumerator CreateBall( int index )
	{
		yield return new WaitForSeconds (index * m_fireDelay);

		// Loop through all the spawn points and fire the balls from them
		foreach( Transform pos in m_spawnPos )
		{
			GameObject ball = CreateBallAtIndex (index, pos.position, m_ballContainer);
			var script = ball.GetComponent<Ball>();
			script.Initialise(this, -pos.up, m_fireForce);

			IgnoreCollisionsWithAll (script);
			m_balls.Add (script);

			if (!MonoSingleton<GameManager>.Instance.IsGameOver ()) {
				MonoSingleton<AudioManager>.Instance.PlayOneShot (AudioClips.INGAME_BALL_FIRED, AudioChannels.CHANNEL_SFXOTHERBALLSOUNDS);
			}
		}

		// Haptics
		HapticFeedbackManager.LIGHT_IMPACT_HAPTIC.Trigger ();
		
		// Update the counter and the text
		m_loadedBallsCount = Mathf.Max(0, m_loadedBallsCount - 1);
		m_text.text = m_loadedBallsCount.ToString();		
	}

	protected virtual GameObject CreateBallAtIndex( int index, Vector3 spawnPoint, Transform parent ) 
	{
		return GameObject.Instantiate (m_prefabBallToFire, spawnPoint, Quaternion.identity, parent);
	}

	// Create a ball used for simulation and initialise it
	protected virtual GameObject CreateBallForSimulation( int spawnPointIndex )
	{
		Transform pos = m_spawnPos[spawnPointIndex];

		GameObject ball = GameObject.Instantiate (m_prefabBallToSimulate);
		ball.transform.SetParent( m_ballContainer, false  );
		ball.transform.position = pos.position;
		var script = ball.GetComponent<Ball>();
		script.Initialise(this, -pos.up, m_fireForce);

		return ball;
	}

	// Prevents any collisions between the passed ball and all the other balls being fired
	// Used to stop jams and makes the cannon refills look less weird
	private void IgnoreCollisionsWithAll( Ball ball )
	{
		foreach( Ball others in m_balls )
		{
			var col = ball.gameObject.GetComponent<Collider2D> ();
			var othersCol = others.gameObject.GetComponent<Collider2D> ();
			Physics2D.IgnoreCollision( othersCol, col );
		}
	}

	public void ArcPosUpdate( Vector3 pos )
	{
		Vector3 cannonPos = Camera.main.WorldToScreenPoint( pos );

		var screenWidth = Screen.width;
		var aimNormalized = cannonPos.x / screenWidth;
		var aimWindow = m_maxRotate - m_minRotate;
		var aimRot = aimWindow * aimNormalized + m_minRotate;

		m_rotationRoot.transform.rotation = Quaternion.AngleAxis (aimRot, Vector3.forward);

		FindArcLinePoints ();
	}

	public void TutorialArcFire()
	{
		Fire ();
	}

	protected override void Update ()
	{
		base.Update ();

		// If the fire with this cannon is locked then can't allow any input
		if (MonoSingleton<GameManager>.Instance.GetCannonInteractionAllowed () && !MonoSingleton<FTUEManager>.Instance.IsFTUEShowing())
		{
			// What should happen at the start of the touch
			if( Input.GetMouseButtonDown(0))
			{
				m_aimHistory.Clear();

				var pos = Input.mousePosition;

				float screenPercent = pos.y / Screen.height;

				// Check that the touch is far enough up the screen, that it's not on any buttons and that no popups are active 
				if (screenPercent > TOUCH_PERCENTAGE_UP_SCREEN &&
					!MonoSingleton<GameManager>.Instance.IsTouchDownPositionOnAnyCanvasButton ((Vector2)pos) &&
					!MonoSingleton<PopupTracker>.Instance.IsPopupActive ())
				{
					m_didFingerDown = true;
				}
			}
			// Fire on the finger up event
			else if( Input.GetMouseButtonUp(0))
			{
				if( m_didFingerDown )
				{
					m_didFingerDown = false;

					Fire ();
				}
			}
			// If the finger is currently down
			else if( Input.GetMouseButton(0))
			{
				if( m_didFingerDown )
				{
					var pos = Input.mousePosition;
					m_aimHistory.Enqueue(pos);

					if ( m_aimHistory.Count < m_aimHistorySize )
					{
						return;
					}
					pos = m_aimHistory.Dequeue();

					var screenWidth = Screen.width;
					var aimNormalized = pos.x / screenWidth;
					var aimWindow = m_maxRotate - m_minRotate;
					var aimRot = aimWindow * aimNormalized + m_minRotate;

					if( MonoSingleton<GameManager>.Instance.GetCannonInteractionAllowed() )
					{
						m_rotationRoot.transform.rotation = Quaternion.AngleAxis (aimRot, Vector3.forward);
					}
			
					FindArcLinePoints();
				}
			}
			// If the tutorial is off we need to calculate the arcs on non-touch frames!
			else if( !MonoSingleton<GameManager>.Instance.IsTutorialOn() && !m_hasCannonFired )
			{
				FindArcLinePoints ();
			}
		}

		// Always Update the line renderers if they have any positions to show
		for( int i = 0; i < m_arcLines.Count; ++i )
		{
			ArcLinePoints arcLine = m_arcLines[i];

			if (arcLine.m_arcLinePoints != null) {
				m_lineRenderer[i].positionCount = arcLine.m_arcLinePoints.Length;
				m_lineRenderer[i].SetPositions(arcLine.m_arcLinePoints);
			} else if (m_lineRenderer[i].positionCount > 0) {
				m_lineRenderer[i].positionCount = 0;
			}
		}
	}

	private void FindArcLinePoints()
	{
		// Loop through all the spawn points
		for (int i = 0; i < m_spawnPos.Length; ++i) {

			FindArcLinePointsForCannonIndex (i);

		}
	}

	private void FindArcLinePointsForCannonIndex( int index )
	{
		// Make sure all the old bounce balls are out of the way
		RemoveAllBounceBalls();

		GameObject ballSim = CreateBallForSimulation (index);
		
		Transform spawnPos = m_spawnPos[index];

		Vector2 initalPos = new Vector2 (spawnPos.position.x, spawnPos.position.y);
		Vector3 initalVelocity = (-spawnPos.up * 10.0f);
		Vector2 initalVelocity2D = new Vector2 (initalVelocity.x, initalVelocity.y);
		
		m_arcLines [index].m_arcLinePoints = PlotSimulate( ballSim, initalPos, initalVelocity2D, m_arcLengths [index]);

		Destroy( ballSim );
	}

	// Simulates all the physics to plot the positions the ball will arc around
	public virtual Vector3[] PlotSimulate( GameObject simulatedBall, Vector2 pos, Vector2 velocity, int steps )
	{
		List<Vector3> points = new List<Vector3>( steps );
		m_simulatedCollisions = 0;
		m_stepsToFinishSimulation = -1;

		Physics2D.autoSimulation = false;

		for (int i = 0; i < steps; ++i) {
			if(m_stepsToFinishSimulation == 0 || m_simulatedCollisions >= m_arcBounces + 1)
			{
				break;
			}
			Physics2D.Simulate(Time.fixedDeltaTime);


			points.Add (simulatedBall.transform.position);

			m_stepsToFinishSimulation--;
		}

		Physics2D.autoSimulation = true;

		return points.ToArray ();
	}

	private void CheckForRoundOver()
	{
		if( m_balls.Count == 0 && m_loadedBallsCount <= 0 )
		{
			MonoSingleton<GameManager>.Instance.CannonReadyForNextRoundStart ();

			GameEvents.SendAllBallsDeadEvent();

			m_hasCannonFired = false;
		}
	}

	public bool GetHasCannonFired()
	{
		return m_hasCannonFired;
	}

	// Called after X number of simulated ball bounces
	// This will stop the simulation from carrying on, 
	// which could take many steps to run out of bounces etc
	protected virtual void SetStepsToFinish()
	{

		PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings ();
		m_stepsToFinishSimulation = gameSettings.cannonSettings.arcSimulationBounceStepLength;
	}


	public void SetAimHistorySize( int size )
	{
		var targetFPS = Application.targetFrameRate == -1 ? 30.0f : Application.targetFrameRate;

		float normalizedFrameRate = size * ( targetFPS / 60 );

		m_aimHistorySize = (int)normalizedFrameRate;
	}

	// Ball Delegate


	public void BallDead( Ball ball )
	{
		m_balls.Remove (ball);
		Destroy (ball.gameObject);

		CheckForRoundOver ();
	}

	// Called by a simulated ball
	public void SimulatedBallCollision( ContactPoint2D contactPoint )
	{
		if (m_simulatedCollisions == 0)
		{
			CircleCollider2D collider = m_prefabBallToSimulate.GetComponent<CircleCollider2D>();
			Transform transform = m_prefabBallToSimulate.GetComponent<Transform>();
			m_bounceBall = GetNextBounceBall();
			m_bounceBall.transform.position = contactPoint.point - (contactPoint.normal * collider.radius * transform.localScale.x);
		}

		m_simulatedCollisions++;

		if( m_stepsToFinishSimulation < 0 && m_simulatedCollisions >= m_arcBounces )
		{
			SetStepsToFinish ();
		}
	}

	public class ArcLinePoints
	{
		public Vector3[] m_arcLinePoints;
	}
}
