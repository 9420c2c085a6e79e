/*
 * Drives the on-screen character's eating, drinking and reaction animations, sounds and particles
 * from a small state machine. Each frame Update reads what the mouth component (the JuingongLip
 * singleton) reports as held over the mouth: it opens the mouth from IDLE and closes it again
 * shortly after the item leaves. Eat, EatLqd and the drink methods start coroutines that chew,
 * score the food against FoodEvaluation, then play a reaction and return to IDLE. The state and
 * gapeingState fields are shared by all these paths, and many entry points only act in particular
 * states.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;

public class JuingongJojulja : Singleton<JuingongJojulja> {
	private JuingongLip cm;
		
	public Animation anim;
		
	public AnimationClip IdleClip;
	public AnimationClip IdleStarveClip;
	public AnimationClip OpenMouthClip;
	public AnimationClip OpenMouthIdleClip;
	public AnimationClip CloseMouthClip;
	public AnimationClip ChewingMedium;
	public AnimationClip LoveFoodClip;
	public AnimationClip LikeFoodClip;
	public AnimationClip ConfusedFoodClip;
	public AnimationClip HateFoodClip;
	public AnimationClip IgnoreFoodInClip;
	public AnimationClip IgnoreFoodIdleClip;
	public AnimationClip IgnoreFoodOutClip;
	public AnimationClip HappyReactionClip1;
	public AnimationClip DislikeReactionClip;
	public AnimationClip GreetingClip;
	public AnimationClip GreetingStarveClip;
    public AnimationClip PepperyFoodClip;
    public AnimationClip SaltyFoodClip;
    public AnimationClip HotSauceFoodClip;

	public AnimationClip OpenMouthDrinkClip;
	public AnimationClip MouthOpenIdelDrinkClip;
	public AnimationClip CloseMouthDrinkClip;
	public AnimationClip DrinkingClip;

    public AnimationClip SpawnHotFoodReactionClip;
    public AnimationClip SpawnNormalFoodReactionClip;

    public SoriHyogwa GreetingEffect;
    public SoriHyogwa HappyReactionFoodEffect;
    public SoriHyogwa DislikeReactionFoodEffect;
    public SoriHyogwa GapingEffect;
    public SoriHyogwa DrinkGapingEffect;
    public SoriHyogwa IgnoreFoodEffect;
    public SoriHyogwa ChewMediumEffect;
    public SoriHyogwa DrinkingEffect;
    public SoriHyogwa LoveFoodEffect;
    public SoriHyogwa LikeFoodEffect;
    public SoriHyogwa ConfusedFoodEffect;
    public SoriHyogwa HateFoodEffect;
	public SoriHyogwa PepperyFoodEffect;
    public SoriHyogwa SaltyFoodEffect;
    public SoriHyogwa HotSauceFoodEffect;
    public SoriHyogwa SpawnHotFoodReactionEffect;
    public SoriHyogwa SpawnNormalFoodReactionEffect;

    public JuingongEumsikPyungga FoodEvaluation;
		
	/// <summary>
	/// Static, so it outlives this instance; Start clears it before greeting, so only the first
	/// instance that starts while it is true plays the greeting.
	/// </summary>
	public static bool DoGreetingAnimation = true;
		
	/// <summary>
	/// Moves IDLE to GAPEING (OpenMouth, DrinkStartCO), then to EATING, then to REACTING
	/// (ReactRoFoodCO), and back to IDLE; entry points check it to decide whether to act.
	/// </summary>
	public JuingongSangtae state = JuingongSangtae.IDLE;
	/// <summary>
	/// Chooses which close clip CloseMouth plays; DRINK makes CloseMouth do nothing, so the drink
	/// path closes the mouth itself.
	/// </summary>
	private JuingongLeepBulimSangtae gapeingState;
	
	public float IdelCrossFadeTime = 0.22f;
	
	/// <summary>
	/// Seconds with no held item while gaping; the mouth closes once it passes 0.1.
	/// </summary>
	private float closeMouthTimer = 0;

	private JuingongNoonJojulja cec;
	private JubangTableCup jtCup;

	/// <summary>
	/// Registers a clip under its own name so every later CrossFadeQueued call can refer to it by
	/// clip.name; unassigned clips are skipped.
	/// </summary>
	void AddClip( AnimationClip clip )
	{
		if( clip == null ) {
			return;	
		}
		
		anim.AddClip(clip, clip.name);		
	}

	// Use this for initialization
	void Start () {
		anim = GetComponent<Animation>();
		AddClip(IdleClip);
		AddClip(IdleStarveClip);
		AddClip(OpenMouthClip);
		AddClip(OpenMouthIdleClip);
		AddClip(CloseMouthClip);
		AddClip(ChewingMedium);
		AddClip(LoveFoodClip);
		AddClip(LikeFoodClip);
		AddClip(ConfusedFoodClip);
		AddClip(HateFoodClip);
		AddClip(IgnoreFoodInClip);
		AddClip(IgnoreFoodIdleClip);
		AddClip(IgnoreFoodOutClip);
		AddClip(HappyReactionClip1);
		AddClip(DislikeReactionClip);
		AddClip(GreetingClip);
		AddClip(GreetingStarveClip);
        AddClip(PepperyFoodClip);
        AddClip(SaltyFoodClip);
        AddClip(HotSauceFoodClip);
		AddClip(OpenMouthDrinkClip);
		AddClip(MouthOpenIdelDrinkClip);
		AddClip(CloseMouthDrinkClip);
		AddClip(DrinkingClip);
        AddClip(SpawnHotFoodReactionClip);
        AddClip(SpawnNormalFoodReactionClip);


		// IdleClip is not null-checked like the others, so it must be assigned.
		anim.Play(IdleClip.name);

		state = JuingongSangtae.IDLE;
		cm = Singleton<JuingongLip>.Instance;
		cec = Singleton<JuingongNoonJojulja>.Instance;

		// Greeting runs as a coroutine so Start returns right away.
		if( DoGreetingAnimation ) 
		{
			DoGreetingAnimation = false;			
			StartCoroutine( DoGreetingAnimationCO() );
		}
	}
	void Update()
	{
        // Each getter looks only at the first touch tracked by the mouth and returns null when
        // that touch carries another type.
        NangjangEumsik dqfFood = cm.GotFrFood();
        EumsikMulchae dofFood = cm.GotFgFood();
        LiquidFoodGameObjectSikdang dlFood = cm.GotFglqdFood();
        JubangTableCup pcfFood = cm.GotjpCupFood();
        // While chewing, one particle burst every tenth frame, which is six bursts a second at 60
        // fps; otherwise the chew effect is stopped every frame.
        if (isParticleOn) {
            if (Time.frameCount % 10 == 0)
                Particle_CharacterChew(1);
        } else {
            Singleton<ParticleHub>.Instance.StopEffect(ref Singleton<ParticleHub>.Instance.ChewParticle);
        }
		// In IDLE, a held solid item opens the mouth, with the ignore pose if the food would be
		// ignored; a held liquid always opens it normally.
		if( state == JuingongSangtae.IDLE ) {
			
			//touch
			if (dqfFood != null) {
				// eat food from dqfPan
				OpenMouth( WillIngoreFood(dqfFood.GetFoodInstance()), false );	
			} else if (dofFood != null) {
				OpenMouth( WillIngoreFood(dofFood.Instance), false );
            } else if (dlFood != null)
            {
                OpenMouth(false, false);
            }
		}else if( state == JuingongSangtae.GAPEING ) {
			
			// Each of the three checks below adds this frame's delta time when its item type is
			// absent and resets the timer when present. The checks run in this order, so the last
			// one decides where the timer ends the frame.
			if( dqfFood == null ) {
				closeMouthTimer += Time.deltaTime;
				if( closeMouthTimer > 0.1f ) {
					CloseMouth();
				}
			} else {
				closeMouthTimer = 0;
			}
            if (dlFood == null)
            {
                closeMouthTimer += Time.deltaTime;
                if (closeMouthTimer > 0.1f)
                {
                    CloseMouth();
                }
            }
            else
            {
                closeMouthTimer = 0;
            }

            if ( dofFood == null ) {
				closeMouthTimer += Time.deltaTime;
				if( closeMouthTimer > 0.1f ) {
					CloseMouth();				
				}
			} else {
				closeMouthTimer = 0;					
			}
		}
	}
	
	/// <summary>
	/// Only reacts from IDLE; ReactSpawnDish changes no state, so Update can still open the mouth
	/// while it plays.
	/// </summary>
	public void ReactToSpawnDish(bool isHot)
	{
        if (state == JuingongSangtae.IDLE)
        {
            StartCoroutine(ReactSpawnDish(isHot));
        }
	}

    /// <summary>
    /// The colour is stored before the state check, so it changes even when the food is not eaten.
    /// </summary>
    public void Eat(EumsikGakChae fInstance)
    {
        currentEatingColor = fInstance.GetLiquidColor();
        // If already eating or reacting, or the food is not ignored, every running coroutine is
        // stopped and chewing restarts with this food. Otherwise nothing is eaten.
        if (state == JuingongSangtae.REACTING||
            state == JuingongSangtae.EATING||
            !WillIngoreFood(fInstance))
        {
            StopAllCoroutines ();

            StartCoroutine(EatCO(fInstance));
        }
        else
        {
            if (state == JuingongSangtae.GAPEING && !WillIngoreFood(fInstance))
            {
                state = JuingongSangtae.EATING;

                StartCoroutine(EatCO(fInstance));
            }
        }
	}
    /// <summary>
    /// Liquids are only accepted while gaping, eating or reacting; from IDLE this does nothing.
    /// </summary>
    public void EatLqd(LiquidFoodInstance fInstance)
    {
        if (state == JuingongSangtae.REACTING ||
            state == JuingongSangtae.EATING)
        {
            StopAllCoroutines();

            StartCoroutine(EatLqdCO(fInstance));
        }
        else
        {
            if (state == JuingongSangtae.GAPEING )
            {
                state = JuingongSangtae.EATING;

                StartCoroutine(EatLqdCO(fInstance));
            }
        }
    }

    /// <summary>
    /// A spice verdict other than NEUTRAL wins over the score; for example PEPPERY is returned
    /// without scoring.
    /// </summary>
    private EumsikGop EvaluateSpawnFood(EumsikGakChae instance, bool useRawValues) 
	{		
		EumsikGop gOp = instance.RootEvaluateOverSpice(FoodEvaluation);
	
		if (gOp != EumsikGop.NEUTRAL) {
			return gOp;
		}
		
		float eval = instance.RootEvaluateFood(FoodEvaluation, useRawValues);
				
		return EvaluateSpawnScore(instance, eval);
	}
	
	/// <summary>
	/// Only in IDLE; it previews food as it spawns, using raw values.
	/// </summary>
	public void ReactToSpawnFood( EumsikMulchae fgo )
	{
		if (state != JuingongSangtae.IDLE) {
			return;
		}
		
		EumsikGop evalValue = EvaluateSpawnFood(fgo.Instance, true);
		// NEUTRAL and WARM give no reaction; ReactCO animates only LOVE, LIKE, DISLIKE, HATE and
		// IGNORE, and any other verdict goes straight back to idle.
		if (evalValue != EumsikGop.NEUTRAL && evalValue != EumsikGop.WARM)
		{
			StopAllCoroutines ();
			
			StartCoroutine (ReactCO (evalValue));
		}
	}
	
    /// <summary>
    /// Decides whether the mouth opens in the ignore pose and whether Eat refuses the food.
    /// </summary>
    public bool WillIngoreFood( EumsikGakChae fgo ) 
	{
		// While either plate holder has a child, food is never ignored.
		if (Singleton<JuingongViewJojulja>.Instance.plateHolderCenter.childCount != 0 ||
            Singleton<JuingongViewJojulja>.Instance.plateHolderA.childCount != 0)
        {
			return false;
		}
		
		// Uses raw values; food is ignored only when it scores below the Hate threshold.
		float score = fgo.RootEvaluateFood( FoodEvaluation, true );

		return (score < FoodEvaluation.Hate);
	}

    private EumsikGop EvaluateFoodLqd(LiquidFoodInstance instance, bool useRawValues)
    {
        EumsikGop gOp = instance.RootEvaluateOverSpice();

        if (gOp != EumsikGop.NEUTRAL)
        {
            return gOp;
        }

        float eval = instance.RootEvaluateFood(FoodEvaluation, useRawValues);

        return EvaluateScoreLqd(instance, eval);
    }
    /// <summary>
    /// Checks thresholds from highest to lowest, so the first one reached decides. Scores below
    /// Dislike also add one heart through LocalDataController, whether the result is HATE or
    /// IGNORE.
    /// </summary>
    private EumsikGop EvaluateScoreLqd(LiquidFoodInstance food, float score)
    {
        if (score >= FoodEvaluation.Love)
        {
            return EumsikGop.LIKE;   // liquids can't trigger love state
        }

        if (score >= FoodEvaluation.Like)
        {
            return EumsikGop.LIKE;
        }
        else if (score >= FoodEvaluation.Neutral)
        {
            return EumsikGop.NEUTRAL;
        }
        else if (score >= FoodEvaluation.Dislike)
        {
            return EumsikGop.DISLIKE;
        }
        else
        {
            // The heart count is saved and the heart button text is refreshed right away.
            LocalDataController.Instance.SetHeartNum(LocalDataController.Instance.GetHeartNum() + 1);
            Singleton<HeartButton>.Instance.UpdateText();
            if (score >= FoodEvaluation.Hate)
            {
                return EumsikGop.HATE;
            }
            else
            {
                return EumsikGop.IGNORE;
            }
        }
    }

	
	/// <summary>
	/// Public scoring used by EatCO with useRawValues false; it runs the same spice check first, as
	/// EvaluateSpawnFood does.
	/// </summary>
	public EumsikGop EvaluateFood( EumsikGakChae instance, bool useRawValues ) 
	{		
		EumsikGop gOp = instance.RootEvaluateOverSpice(FoodEvaluation);
	
		if (gOp != EumsikGop.NEUTRAL) {
			return gOp;
		}
		
		float eval = instance.RootEvaluateFood(FoodEvaluation, useRawValues);
				
		return EvaluateScore(instance, eval);
	}

    /// <summary>
    /// Maps a score to a verdict by falling through thresholds from Love down to Hate; for example
    /// a score between Dislike and Neutral gives DISLIKE, and below Hate gives IGNORE.
    /// </summary>
    private EumsikGop EvaluateScore(EumsikGakChae food, float score)
    {
        if (score >= FoodEvaluation.Love)
        {
            return EumsikGop.LOVE;
        }
        else if (score >= FoodEvaluation.Like)
        {
            return EumsikGop.LIKE;
        }
        else if (score >= FoodEvaluation.Neutral)
        {
            return EumsikGop.NEUTRAL;
        }
        else if (score >= FoodEvaluation.Dislike)
        {
            return EumsikGop.DISLIKE;
        }
        else if (score >= FoodEvaluation.Hate)
        {
            return EumsikGop.HATE;
        }
        else
        {
            return EumsikGop.IGNORE;
        }
    }
    /// <summary>
    /// Same threshold ladder as EvaluateScore, used for spawn previews.
    /// </summary>
    private EumsikGop EvaluateSpawnScore(EumsikGakChae food, float score)
    {
        if (score >= FoodEvaluation.Love)
        {
            return EumsikGop.LOVE;
        }
        else if (score >= FoodEvaluation.Like)
        {
            return EumsikGop.LIKE;
        }
        else if (score >= FoodEvaluation.Neutral)
        {
            return EumsikGop.NEUTRAL;
        }
        else if (score >= FoodEvaluation.Dislike)
        {
            return EumsikGop.DISLIKE;
        }
        else if (score >= FoodEvaluation.Hate)
        {
            return EumsikGop.HATE;
        }
        else
        {
            return EumsikGop.IGNORE;
        }
    }



    /// <summary>
    /// Interrupts the current clip and fades to idle; the state field is not changed.
    /// </summary>
    public void SetIdle( )
    {
		anim.CrossFadeQueued(IdleClip.name, 0.12f, QueueMode.PlayNow);
	}
	
	/// <summary>
	/// Sets GAPEING, then queues the opening clip and, with CompleteOthers, the looping mouth-open
	/// clip after it. Ignored food gets the ignore clips and sound instead.
	/// </summary>
	private void OpenMouth( bool willIgnore, bool drink )
	{
		state = JuingongSangtae.GAPEING;
		
		if (willIgnore) {
			gapeingState = JuingongLeepBulimSangtae.IGNORE;
			anim.CrossFadeQueued( IgnoreFoodInClip.name, 0.12f, QueueMode.PlayNow );
			anim.CrossFadeQueued( IgnoreFoodIdleClip.name, 0.12f, QueueMode.CompleteOthers );
			Singleton<SoriJojulja>.Instance.StopAllEffects();
			Singleton<SoriJojulja>.Instance.PlayEffect(IgnoreFoodEffect, 0.4f);
		} else {
			gapeingState = JuingongLeepBulimSangtae.NORMAL;
			anim.CrossFadeQueued( OpenMouthClip.name, 0.12f, QueueMode.PlayNow );
			anim.CrossFadeQueued( OpenMouthIdleClip.name, 0.12f, QueueMode.CompleteOthers );			
			Singleton<SoriJojulja>.Instance.StopAllEffects();
			Singleton<SoriJojulja>.Instance.PlayEffect(GapingEffect, 0.4f);
		}
	}
	
	/// <summary>
	/// Only called from Update while gaping; a drink gape is left open.
	/// </summary>
	private void CloseMouth()
	{
		if (gapeingState == JuingongLeepBulimSangtae.DRINK)
		{
			return;
		}
		state = JuingongSangtae.IDLE;
		
		switch (gapeingState) {
		case JuingongLeepBulimSangtae.NORMAL:
			anim.CrossFadeQueued( CloseMouthClip.name, 0.12f, QueueMode.PlayNow );	
			break;
		case JuingongLeepBulimSangtae.IGNORE:
			anim.CrossFadeQueued( IgnoreFoodOutClip.name, 0.12f, QueueMode.PlayNow );			
			break;
		}		
		anim.CrossFadeQueued( IdleClip.name, 0.2f, QueueMode.CompleteOthers );	
	}

	/// <summary>
	/// True only during the drinking phase, after DrinkStartCO has moved the state from GAPEING to
	/// EATING.
	/// </summary>
	public bool IsDrink()
	{
		if( state == JuingongSangtae.EATING ) 
		{
			return gapeingState == JuingongLeepBulimSangtae.DRINK;
		}
		return false;
	}

    /// <summary>
    /// Only while gaping, which on the drink path is the time the mouth-open clip is playing.
    /// Stopping all coroutines also stops DrinkStartCO before it can set EATING.
    /// </summary>
    public void QuitDrinking()
    {
        if (state != JuingongSangtae.GAPEING)
        {
            return;
        }
		StopAllCoroutines();
		
		anim.CrossFadeQueued(CloseMouthDrinkClip.name, 0.12f, QueueMode.PlayNow);
		
        // Expects the first touch tracked by the mouth to carry a JubangTableCup; scoring uses
        // values that are not raw.
        EumsikGop evalValue = EvaluateFoodLqd(cm.GotjpCupFood().Instance, false);				
		StartCoroutine(ReactRoFoodCO(evalValue));
    }
	
	/// <summary>
	/// Started by name and only from IDLE.
	/// </summary>
	public void MouthOpenDrink()
	{
		if( state == JuingongSangtae.IDLE ) 
		{
			StartCoroutine("DrinkStartCO");
		}
	}	
	
	/// <summary>
	/// No state check; the mouth closes and a reaction plays whatever the current state is.
	/// </summary>
	public void MouthCloseDrink(JubangTableCup jtCup)
	{
		StartCoroutine(DrinkFinishCO(jtCup.Instance));
	}	
	
	/// <summary>
	/// Queued with CompleteOthers, so the drinking clip starts after the current clip ends instead
	/// of cutting it off.
	/// </summary>
	public void Drink()
	{
		if( state == JuingongSangtae.EATING ) 
		{
			anim.CrossFadeQueued(DrinkingClip.name, 0.1f, QueueMode.CompleteOthers);			
		}
	}	

    /// <summary>
    /// The burst is tinted with the colour of the last food passed to Eat.
    /// </summary>
    public void Particle_CharacterChew(int BurstParticleSize)
    {
        // Turns the emitter from the head bone's orientation toward the mouth's facing.
        Quaternion fireParticleRot = cec.HeadBone.rotation * Quaternion.Euler(0, 90, 90);
        Vector3 particleMouthCenter = Singleton<JuingongNoonJojulja>.Instance.MouthCenter;

        Singleton<ParticleHub>.Instance.FireEffect(ref Singleton<ParticleHub>.Instance.ChewParticle, particleMouthCenter, fireParticleRot, currentEatingColor, BurstParticleSize);
    }
    /// <summary>
    /// Set by Eat from the food's liquid colour and used to tint chew particles.
    /// </summary>
    private Color currentEatingColor;
    /// <summary>
    /// Set by EatCO while chewing; Update reads it to emit or stop chew particles.
    /// </summary>
    private bool isParticleOn = false;

    public void Particle_JudyHeart() {
        StartCoroutine(Particle_JudyHeartCo());
    } 

    /// <summary>
    /// Shows hearts slightly beside the mouth for two seconds, then stops them.
    /// </summary>
    IEnumerator Particle_JudyHeartCo()
    {
        Singleton<ParticleHub>.Instance.FireEffect(ref Singleton<ParticleHub>.Instance.judyHeart, cec.MouthCenter + new Vector3(-0.3f, 0.08f, 0), cec.HeadBone.rotation);

        yield return new WaitForSeconds(2);

        Singleton<ParticleHub>.Instance.judyHeart.Stop();

        yield return null;
    }



	/// <summary>
	/// Stays GAPEING for the length of the open clip, so QuitDrinking can cancel it, then switches
	/// to EATING so that Drink and IsDrink respond.
	/// </summary>
	IEnumerator DrinkStartCO()
	{
		state = JuingongSangtae.GAPEING;
		
		gapeingState = JuingongLeepBulimSangtae.DRINK;		
		anim.CrossFadeQueued( OpenMouthDrinkClip.name, 0.12f, QueueMode.PlayNow );
		
		yield return new WaitForSeconds( OpenMouthDrinkClip.length );
		
		state = JuingongSangtae.EATING;
		
		yield return null;
	}

	
	/// <summary>
	/// Scoring waits for the close clip to finish, then the reaction coroutine starts.
	/// </summary>
	IEnumerator DrinkFinishCO(LiquidFoodInstance lqdFoodInstnace)
	{
		anim.CrossFadeQueued( CloseMouthDrinkClip.name, 0.3f, QueueMode.PlayNow );
        Singleton<SoriJojulja>.Instance.PlayEffect(DrinkGapingEffect, 0.4f);
		yield return new WaitForSeconds( CloseMouthDrinkClip.length );
		
		EumsikGop evalValue = EvaluateFoodLqd(lqdFoodInstnace, false);	
        
        StartCoroutine(ReactRoFoodCO(evalValue));
		
		yield return null;
	}

	/// <summary>
	/// Chewing lasts one ChewingMedium clip; the food is scored only afterwards.
	/// </summary>
	IEnumerator EatCO(EumsikGakChae EumsikGakChae)
	{
        isParticleOn = true;
        state = JuingongSangtae.EATING;

        anim.CrossFadeQueued(ChewingMedium.name, 0.1f, QueueMode.PlayNow);
        Singleton<SoriJojulja>.Instance.StopAllEffects();
        Singleton<SoriJojulja>.Instance.PlayEffect(ChewMediumEffect, 0.4f);
		yield return new WaitForSeconds( ChewingMedium.length );
		
		// Uses values that are not raw, unlike the raw preview in WillIngoreFood.
		EumsikGop evalValue = EvaluateFood(EumsikGakChae, false);	
        isParticleOn = false;
        StartCoroutine(ReactRoFoodCO(evalValue));
		
		yield return null;
	}
	
	/// <summary>
	/// Chews like EatCO but without sound or chew particles, then scores the food as a liquid.
	/// </summary>
	IEnumerator EatLqdCO(LiquidFoodInstance liquid)
	{
		state = JuingongSangtae.EATING;
		
		anim.CrossFadeQueued( ChewingMedium.name, 0.1f, QueueMode.PlayNow );
		yield return new WaitForSeconds( ChewingMedium.length );
		
		EumsikGop evalValue = EvaluateFoodLqd(liquid, false);
        isParticleOn = false;

        StartCoroutine(ReactRoFoodCO(evalValue));
		
		yield return null;
    }	
						
	
	// reaction tween
	IEnumerator ReactCO( EumsikGop foodVal )
	{
		// Runs without setting REACTING, so Eat and EatLqd do not treat it as a reaction in
		// progress.
		Singleton<SoriJojulja>.Instance.StopAllEffects();
		switch (foodVal) 
		{		
		case EumsikGop.LOVE:
			anim.CrossFadeQueued(HappyReactionClip1.name, 0.1f, QueueMode.PlayNow);
			Singleton<SoriJojulja>.Instance.PlayEffect(HappyReactionFoodEffect, 0.4f);

			yield return new WaitForSeconds( HappyReactionClip1.length );
			break;
		case EumsikGop.LIKE:
			anim.CrossFadeQueued(LikeFoodClip.name, 0.1f, QueueMode.PlayNow);
			Singleton<SoriJojulja>.Instance.PlayEffect(LikeFoodEffect, 0.4f);
			
			yield return new WaitForSeconds( LikeFoodClip.length );
			break;	
		case EumsikGop.DISLIKE:
			anim.CrossFadeQueued(DislikeReactionClip.name, 0.1f, QueueMode.PlayNow);
			Singleton<SoriJojulja>.Instance.PlayEffect(DislikeReactionFoodEffect, 0.4f);
			
			yield return new WaitForSeconds( DislikeReactionClip.length );	
			break;
		case EumsikGop.HATE:
			anim.CrossFadeQueued(DislikeReactionClip.name, 0.1f, QueueMode.PlayNow);
			Singleton<SoriJojulja>.Instance.PlayEffect(DislikeReactionFoodEffect, 0.4f);
			
			yield return new WaitForSeconds( DislikeReactionClip.length );	
			break;
		case EumsikGop.IGNORE:
			anim.CrossFadeQueued(DislikeReactionClip.name, 0.1f, QueueMode.PlayNow);
			Singleton<SoriJojulja>.Instance.PlayEffect(DislikeReactionFoodEffect, 0.4f);
			
			yield return new WaitForSeconds( DislikeReactionClip.length );	
			break;
		}

        // Re-enables the other controller and returns to idle after the clip, or right away for
        // verdicts that have no case here.
        cec.Enable();
		state = JuingongSangtae.IDLE;
		anim.CrossFadeQueued( IdleClip.name, 0.2f, QueueMode.CompleteOthers );
		yield return null;
	}

    // reaction tween
    IEnumerator ReactRoFoodCO(EumsikGop foodVal)
    {
		// REACTING lets Eat and EatLqd interrupt the reaction. Each case disables the other
		// controller for the length of its clip.
		state = JuingongSangtae.REACTING;
        switch (foodVal)
        {
			
            case EumsikGop.LOVE:
			cec.Disable();
                anim.CrossFadeQueued(LoveFoodClip.name, 0.1f, QueueMode.CompleteOthers);
                Singleton<SoriJojulja>.Instance.PlayEffect(LoveFoodEffect, 0.4f);

                Particle_JudyHeart();

                yield return new WaitForSeconds(LoveFoodClip.length);
                break;
            case EumsikGop.LIKE:
			cec.Disable();
                anim.CrossFadeQueued(LikeFoodClip.name, 0.1f, QueueMode.CompleteOthers);
                Singleton<SoriJojulja>.Instance.PlayEffect(LikeFoodEffect, 0.4f);

                yield return new WaitForSeconds(LikeFoodClip.length);
                break;
            case EumsikGop.HATE:
			cec.Disable();
				anim.CrossFadeQueued(HateFoodClip.name, 0.1f, QueueMode.CompleteOthers);
                Singleton<SoriJojulja>.Instance.PlayEffect(HateFoodEffect, 0.4f);

                yield return new WaitForSeconds(HateFoodClip.length);
                break;
			case EumsikGop.DISLIKE:
			cec.Disable();
				anim.CrossFadeQueued(ConfusedFoodClip.name, 0.1f, QueueMode.CompleteOthers);
                Singleton<SoriJojulja>.Instance.PlayEffect(ConfusedFoodEffect, 0.4f);

                yield return new WaitForSeconds(ConfusedFoodClip.length);
                break;
			// IGNORE reuses the hate clip and sound.
			case EumsikGop.IGNORE:
			cec.Disable();
				anim.CrossFadeQueued(HateFoodClip.name, 0.1f, QueueMode.CompleteOthers);
                Singleton<SoriJojulja>.Instance.PlayEffect(HateFoodEffect, 0.4f);

                yield return new WaitForSeconds(HateFoodClip.length);
                break;
			case EumsikGop.PEPPERY:
			cec.Disable();
				anim.CrossFadeQueued(PepperyFoodClip.name, 0.1f, QueueMode.CompleteOthers);
                Singleton<SoriJojulja>.Instance.PlayEffect(PepperyFoodEffect, 0.4f);

                yield return new WaitForSeconds(PepperyFoodClip.length);
                break;
			case EumsikGop.HOT:
			cec.Disable();
				anim.CrossFadeQueued(HotSauceFoodClip.name, 0.1f, QueueMode.CompleteOthers);
                Singleton<SoriJojulja>.Instance.PlayEffect(HotSauceFoodEffect, 0.4f);

                yield return new WaitForSeconds(HotSauceFoodClip.length);
                break;
			case EumsikGop.SALTY:
			cec.Disable();
				anim.CrossFadeQueued(SaltyFoodClip.name, 0.1f, QueueMode.CompleteOthers);
                Singleton<SoriJojulja>.Instance.PlayEffect(SaltyFoodEffect, 0.4f);

                yield return new WaitForSeconds(SaltyFoodClip.length);
                break;
			// SOUR reuses the salty clip and sound.
			case EumsikGop.SOUR:
			cec.Disable();
				anim.CrossFadeQueued(SaltyFoodClip.name, 0.1f, QueueMode.CompleteOthers);
                Singleton<SoriJojulja>.Instance.PlayEffect(SaltyFoodEffect, 0.4f);

                yield return new WaitForSeconds(SaltyFoodClip.length);
                break;
        }

		// Other verdicts, such as NEUTRAL, reach here with no clip and return to idle in the same
		// frame.
		cec.Enable();
        state = JuingongSangtae.IDLE;
        anim.CrossFadeQueued(IdleClip.name, 0.2f, QueueMode.CompleteOthers);
        yield return null;

    }

    IEnumerator ReactSpawnDish (bool isHot)
    {
        // Short delay before the spawn reaction.
        yield return new WaitForSeconds(0.5f);
        if (isHot)
        {

            anim.CrossFadeQueued(SpawnHotFoodReactionClip.name, 0.5f, QueueMode.PlayNow);
            Singleton<SoriJojulja>.Instance.PlayEffect(SpawnHotFoodReactionEffect, 0.4f);


            yield return new WaitForSeconds(SpawnHotFoodReactionClip.length);
        }
        else
        {
            anim.CrossFadeQueued(SpawnNormalFoodReactionClip.name, 0.5f, QueueMode.PlayNow);
            Singleton<SoriJojulja>.Instance.PlayEffect(SpawnNormalFoodReactionEffect, 0.4f);


            yield return new WaitForSeconds(SpawnNormalFoodReactionClip.length);
        }
        anim.CrossFadeQueued(IdleClip.name, 0.2f, QueueMode.CompleteOthers);
        yield return null;
    }

    /// <summary>
    /// Plays once at start: a normal greeting, or a starving greeting when DataJaryo reports
    /// starvation.
    /// </summary>
    IEnumerator DoGreetingAnimationCO()
    {
        // Must run before isStarving is read, so the flag reflects the current open time.
        Singleton<DataJaryo>.Instance.CalcOpenTime();
        if (!Singleton<DataJaryo>.Instance.isStarving)
        {
            yield return new WaitForSeconds(0.4f);

            anim.CrossFadeQueued(GreetingClip.name, 0.5f, QueueMode.PlayNow);
            Singleton<SoriJojulja>.Instance.PlayEffect(GreetingEffect, 0.4f);


            yield return new WaitForSeconds(GreetingClip.length);

            anim.CrossFadeQueued(IdleClip.name, 0.2f, QueueMode.CompleteOthers);
            yield return new WaitForSeconds(0.4f);
            state = JuingongSangtae.IDLE;
        }
        else
        {
            // The starving greeting cuts in with no cross-fade and settles into the starving idle
            // clip, not the normal one.
            anim.CrossFadeQueued(GreetingStarveClip.name, 0.0f, QueueMode.PlayNow);

            yield return new WaitForSeconds(GreetingStarveClip.length);

            anim.CrossFadeQueued(IdleStarveClip.name, 0.2f, QueueMode.CompleteOthers);
            yield return new WaitForSeconds(0.4f);
            state = JuingongSangtae.IDLE;
        }
        yield return null;
    }
}
