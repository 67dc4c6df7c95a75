/*
 * Runs one configurable battle skill effect on its GameObject. StartSkill uses skillType to choose
 * where the skill is placed, stores side, crit and damage values in shared fields, activates the
 * object and starts the PlaySkill coroutine. PlaySkill walks the inspector-set skillSequences,
 * waiting each entry's time and invoking its UnityEvent, so the public shot, throw, animation,
 * sound, shake, damage, debuff and heal methods are wired in as those events. Those methods read
 * the shared state (bFriendlySkill, iTarget, biDmg, fCrtDam, iCrtRate, collider bounds) and hand
 * the effects to BattleMgr. Init must run first, because it caches the child animations, audio
 * sources, particles and the tween array that the other methods index into.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using System.Numerics;
using EnhancedUI.EnhancedScroller;
using Spine;
using Spine.Unity;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;

/// <summary>
/// Each instance is reused: a run ends when PlaySkill waits out fPlayTime or when StopSkill is
/// called, and both paths clear bPlaying and deactivate the object until the next start.
/// </summary>
public class IVSkill : MonoBehaviour
{
	
	/// <summary>
	/// StartSkill switches on this to place the skill at the user or the target, either once or by
	/// following it, and to take the range path or the single-target path.
	/// </summary>
	[SerializeField] protected TorbeLor.eSkillType		skillType;	//스킬 타입	
	/// <summary>
	/// GetRange divides this with integer division by 10000, so the default 1000000 reports 100,
	/// 35000 reports 3, and anything below 10000 reports 0.
	/// </summary>
	[SerializeField] protected int				iRange = 1000000;			//공격 범위	
	/// <summary>
	/// Total run length in seconds; PlaySkill waits out whatever remains after the sequence delays,
	/// and SetSummon gives the summon this value minus 2 seconds.
	/// </summary>
	[SerializeField] protected float			fPlayTime = 1.0f;			
	/// <summary>
	/// Forwarded with ShakeStrength to BattleMgr damage calls and to every bullet.
	/// </summary>
	[SerializeField] protected int				iVibrato = 10;	
	
	[SpaceAttribute(10)]
	[SerializeField] protected TorbeLor.eSkillDebuff		debuff;		//패시브 디버프 효과
	[SpaceAttribute(10)]
	[SerializeField] protected bool				bTrace = false;				//주체를 따라다니는가?
	[SerializeField] protected bool				bPull = false;				//끌어당기는 효과 인가?
	[SerializeField] protected float			ShakeStrength;				//폭발시 화면 흔드는 강도
	
	/// <summary>
	/// A value of 0 enables the fade in StartFade and aims ThrowToTarget at a target instead of at
	/// the player position; the value is also passed on to bullets and RushToEnemy.
	/// </summary>
	[SerializeField] protected int				useFrom;					//시전자인가?
	
	[SpaceAttribute(10)]
	[SerializeField] protected Transform		trfShotStart;				//투사체 시작위치
	[SpaceAttribute(10)]
	[SerializeField] protected Transform[]		trfShots;					//투사체들
	/// <summary>
	/// Parallel to trfShots and allocated in Init; slot i holds the last move tween started for
	/// trfShots[i] so StopSkill can kill it, and slot 0 is reused by the chain shot.
	/// </summary>
	protected TweenerCore<Vector3, Vector3, VectorOptions>[]		twcShots;	//투사체 이동객체
	[SpaceAttribute(10)]
	[SerializeField] protected SpriteRenderer[]	sprShotItems;				//투영체 이미지들
	[SpaceAttribute(10)]
	[SerializeField] protected Collider[]		colliders;					//충돌 범위
	/// <summary>
	/// Hit limit for the chain shot, which stops once iShot goes past it.
	/// </summary>
	[SerializeField] protected int				iMaxShot;					
	/// <summary>
	/// Reset to 0 only by the single-target start methods; the range start paths leave it
	/// unchanged.
	/// </summary>
	protected int								iShot;
	
	[SpaceAttribute(10)]
	[SerializeField] protected IVBullet[]		bullets;					//불릿 오브젝트들
	[SerializeField] protected IVSummon			summon;						//소환기
	
	[SpaceAttribute(10)]
	[SerializeField] protected stSkillSequence[]	skillSequences;			//스킬연출 컨텐츠
	protected SkeletonAnimation[]				skAnims;					//스파인 애니메이션
	protected ParticleSystem[]					ptcEffects;					//파티클 이펙트들
	protected AudioSource[]						asEffects;					//효과음들
	
	public int									idNumber;					//식별자
	protected BattleMgr 						battleMgr;					//배틀매니저
	protected Transform							trfSelf;					//Self Tform
	protected Transform							trfObject;					//기본 공격체
	
	protected bool 								bPlaying;					//재생 여부
	
	protected bool								bFriendlySkill = true;		//아군기술인가?	
	/// <summary>
	/// -1 means no target; ShotToFront, CrossScreenToTarget and ShotToTargetTrain return early
	/// while it is negative, and both PlaySkill and StopSkill set it back to -1.
	/// </summary>
	protected int								iTarget = -1;				//타겟 인덱스				
	/// <summary>
	/// ShotToTargets appends to this list, and SendDamageMultiful hits every entry and then clears
	/// it.
	/// </summary>
	protected List<int>							iTargets;					//다중타겟 리스트
	
	protected BigInteger						biDmg = 0;					//대미지
		
	protected Transform							trfTrace;					//따라다닐 타겟트랜스폼
	protected float								fCrtDam;					//크리티컬 대미지
	protected int								iCrtRate;					//크리티컬 확률
	[SerializeField] protected float								fRate;						//대미지 비율
	protected float								fPierce;					//관통 거리
	/// <summary>
	/// Slow and push divide this by TorbeLor.dConst.RateMaxBi to get a rate; damage-over-time and
	/// pull pass it unchanged.
	/// </summary>
	protected BigInteger						biDebuffValue;				//디버프 혹은 패시브 값
	[SerializeField] protected float								fDebuffTime;				//디버프 적용 시간
	protected bool								bfront;
	/// <summary>
	/// Raised by AddDamCnt and never reset in this class; passed to the 0.1 s damage loop,
	/// non-overlapping bound damage, push, bound damage-over-time and bullets.
	/// </summary>
	protected int								iDamCnt;
	/// <summary>
	/// Travel length for straight shots, throws and the cross-screen move; it is also forwarded to
	/// the Dt bound damage and to RushToDir.
	/// </summary>
	protected float								fDistance;
	protected float								fTime;
	protected float								fSummonInterval = 0.3f;
	protected float								fDelayTime;
	protected float								fx;
	protected float								fy;
	protected int								iSplit;
	/// <summary>
	/// Landing points for the chain throw: slot 0 is the first target, and slot i is where
	/// trfShots[i] lands so that later children can start from it.
	/// </summary>
	private Vector3[] SavePos = new Vector3[13];
	
	/// <summary>
	/// One timeline entry: PlaySkill waits time seconds when it is positive, then invokes method.
	/// </summary>
	[System.Serializable]
	public struct stSkillSequence
	{
		public float			time;
		public UnityEvent		method;
	}
	
	/// <summary>
	/// LateUpdate runs after every Update call, so the position copied is the one the traced object
	/// has at the end of this frame's updates.
	/// </summary>
	protected void LateUpdate()
	{
	    if( bTrace && trfTrace != null )
	        trfSelf.position = trfTrace.position;
	}

	/// <summary>
	/// Leaves battleMgr null, so this suits only sequences that never reach a BattleMgr call.
	/// </summary>
	public void InitTest()
	{
		Init( null );
	}

	//초기화
	public void Init( BattleMgr mgr )
	{
		battleMgr		= mgr;
		trfSelf			= transform;
		// Passing true includes inactive children, so effects disabled in the prefab are still
		// found.
		skAnims			= trfSelf.GetComponentsInChildren<SkeletonAnimation>( true );		
		asEffects		= trfSelf.GetComponentsInChildren<AudioSource>( true );		
		// Slots stay null until a shot method starts a tween, and StopSkill checks for null before
		// it kills one.
		twcShots		= new TweenerCore<Vector3, Vector3, VectorOptions>[trfShots.Length];
		List<ParticleSystem> lstParticleSystems = new List<ParticleSystem>();
		
		// Particles are collected from direct children only, while the animation and audio
		// searches above reach every descendant.
		for( int i = 0, icount = trfSelf.childCount; i < icount; i++ )
		{
			Transform trfChild = trfSelf.GetChild( i );
			if( trfChild == null )
				continue;
			
			ParticleSystem ptcTest = trfChild.GetComponent<ParticleSystem>();
			if (ptcTest == null)
				continue;

			lstParticleSystems.Add( ptcTest );
		}
		iTargets = new List<int>();
		ptcEffects = lstParticleSystems.ToArray();
	}
	
	
	public int GetRange()
	{
		return iRange / 10000;
	}
	
	public void SetDebuff( BigInteger bivalue, float ftime )
	{
		biDebuffValue	= bivalue;
		fDebuffTime		= ftime;
	}

	/// <summary>
	/// Each call looks up a direct child named trfObject and keeps it; if no call has ever found
	/// one, trfObject stays null. The object is then moved onto the chosen shot.
	/// </summary>
	public void MoveToShotPos(int ishotNum)
	{
		if(trfSelf.Find("trfObject") != null)
		{
			trfObject = trfSelf.Find("trfObject");
		}
		trfObject.position = trfShots[ishotNum].position;
	}
	
	public void SetTransform()
	{
		for(int i=0; i<trfShots.Length;i++)
		{
			// Every shot is placed 4 units above the start point and activated.
			trfShots[i].position = trfShotStart.position + Vector3.up*4;
			trfShots[i].gameObject.SetActive(true);
		}
	}
	
	public void SetSplit(int isplit)
	{
		iSplit = isplit;
	}
	
	public void SetDistance(float fdt)
	{
		fDistance = fdt;
	}

	public void SetBulletTime(float ftime)
	{
		fTime = ftime;
	}	
	
	public void SetDelayTime(float ftime)
	{
		fDelayTime = ftime;
	}

	public void SetX(float x)
	{
		fx = x;
	}
	
	public void SetY(float y)
	{
		fy = y;
	}

	public void setDistanceRandom()
	{
		// Random.Range with int arguments excludes the maximum, so the distance is a whole number
		// from 5 to 11.
		fDistance = Random.Range(5, 12);
	}

	public void setFront()
	{
		// Stores the facing for the cross-screen shot and RushToDir, then flips the scale to match
		// it.
		bfront = battleMgr.GetIsFront(bFriendlySkill);
		ChangeFront(bfront);
	}

	public void setSummonAttackInterval(float finterval)
	{
		fSummonInterval = finterval;
	}
	
	//테스트를 위해 추가된 메소드
	public void StartFade(int inum)
	{
		// Only a skill with useFrom 0 fades: a positive inum calls SkillFade(true, false), and
		// zero or a negative value calls SkillFade(false, false).
		if(useFrom == 0)
		{
			if(inum > 0)
			{
				battleMgr.SkillFade(true, false);
			}
			else
			{
				battleMgr.SkillFade(false, false);
			}
		}
		return;
	}
	
	/// <summary>
	/// True assigns Global.V3_1 to the local scale and false assigns Global.V3_1XRev; the start
	/// methods call this only when the skill has no particle systems.
	/// </summary>
	void ChangeFront( bool bFrontRight )
	{
		if( bFrontRight )
			trfSelf.localScale = Global.V3_1;
		else
			trfSelf.localScale = Global.V3_1XRev;
	}
	
	public bool IsPlaying()
	{
		return ( bPlaying );
	}
	
	/// <summary>
	/// Starts the timeline without setting side, damage or target, so those keep whatever values
	/// the fields last held.
	/// </summary>
	public void PlaySkillTest()
	{
		if( bPlaying ) return;
		
		bPlaying = true;
		
		gameObject.SetActive( true );
		
		// Started by name so that StopCoroutine("PlaySkill") in StopSkill can find it; Unity stops
		// a coroutine by string only if it was started by string.
		StartCoroutine("PlaySkill");
	}
	
	
	
	//스킬 재생
	protected IEnumerator PlaySkill()
	{
		// Entry times are waits between entries, not absolute times. With times 0.2, 0 and 0.5 and
		// fPlayTime 1.0, the events fire at 0.2 s, 0.2 s and 0.7 s, and then 0.3 s more is waited
		// before the skill ends.
		float	ftick = 0.0f;
		for( int i = 0; i < skillSequences.Length; i++ )
		{
			// An entry with a null method is skipped entirely, and its wait is skipped too.
			if( skillSequences[i].method != null )
			{
				if( skillSequences[i].time > 0 )
				{
					ftick += skillSequences[i].time;
					yield return YieldInstructionCache.WaitForSeconds(skillSequences[i].time);
				}
				
				skillSequences[i].method.Invoke();
			}
		}
		
		// If the delays already reach fPlayTime, the skill ends right after the last event.
		ftick = fPlayTime - ftick;
		if( ftick > 0 )
			yield return YieldInstructionCache.WaitForSeconds(ftick);

		iTarget = -1;
		bPlaying = false;
		gameObject.SetActive( false );
	}
	
	//스킬 재생 중지
	public void StopSkill()
	{
		// Does nothing unless a run is active. Deactivating the object at the end also halts the
		// other coroutines on this behaviour, such as the delayed shots and the damage loops.
		if( bPlaying == false ) return;
	
		StopCoroutine("PlaySkill");
		
		//스킬 애니메이션 중지
		for( int i = 0; i < skAnims.Length; i++ )
			skAnims[i].enabled = false;

		//투영체 코루틴 중지
		for( int i = 0; i < trfShots.Length; i++ )
		{
			// A null slot means that shot was never launched by a tween.
			if( twcShots[i] != null )
			{
				if( twcShots[i].IsPlaying() )
					twcShots[i].Kill();
			}
			trfShots[i].gameObject.SetActive( false );
		}

		
		//파티클 코루틴 중지 및 비활성화
		for( int i = 0; i < ptcEffects.Length; i++ )
			ptcEffects[i].Stop();

		//효과음 중지
		for( int i = 0; i < asEffects.Length; i++ )
			asEffects[i].Stop(); 

		iTarget = -1;
		bPlaying = false;
		gameObject.SetActive( false );
	}
	
	
	/*
	[Animation Methods]
	*/
	
	//특정 스킬 애니메이션 재생
	public void PlayAnimation( int index )
	{
		// Indexes out of range are ignored; the clip named animation plays once on track 0.
		if( index < 0 || index >= skAnims.Length ) return;
		
		skAnims[index].enabled = true;
		skAnims[index].AnimationState.SetAnimation(0, "animation", false);
	}
	
	//스킬 애니메이션 재생(루프모드)
	public void SetAnimation( string name )
	{
		// Only the first animation child is used: idle and move loop, and any other name plays
		// once.
		if( skAnims[0] != null )
		{
			skAnims[0].enabled = true;
			if( name == "idle" )
				skAnims[0].AnimationState.SetAnimation(0, "idle", true);
			else if( name == "move" )
				skAnims[0].AnimationState.SetAnimation(0, "move", true);
			else
				skAnims[0].AnimationState.SetAnimation(0, name, false);
		}
	}
	
	//특정 효과음 재생
	public void PlaySound( int index )
	{
		if( index < 0 || index >= asEffects.Length ) return;
		
		if(SoundMgr.EfcOn)
		{
			asEffects[index].Play(); 
		}
	}
	
	//효과음 재생
	public void PlaySoundRandom( int istartindex)
	{
		if(SoundMgr.EfcOn)
		{
			// The int overload excludes the maximum, so a clip from istartindex to the last one is
			// chosen; istartindex must be below the clip count.
			int inum = Random.Range(istartindex, asEffects.Length);
			asEffects[inum].Play(); 
		}
	}
	
	/// <summary>
	/// The four shake variants differ only in the first argument, which is 0.1, 0.3, 0.5 or 1.0;
	/// each passes 100 as the last argument.
	/// </summary>
	public void ShakeCamera1( float fstrength )
	{
		IVCameraController.SShakeCamera( 0.1f, fstrength, 100 );	
	}
	
	public void ShakeCamera3( float fstrength )
	{
		IVCameraController.SShakeCamera( 0.3f, fstrength, 100 );	
	}

	public void ShakeCamera5( float fstrength )
	{
		IVCameraController.SShakeCamera( 0.5f, fstrength, 100 );	
	}
	
	public void ShakeCamera10( float fstrength )
	{
		IVCameraController.SShakeCamera( 1.0f, fstrength, 100 );	
	}	

	public void SetBullet()
	{
		if(bullets.Length==0){
			return;
		}
		for(int i=0; i<bullets.Length; i++)
		{
			// Each bullet receives a snapshot of the current damage, crit, shake and count values,
			// so this has to run after the start method has set them.
			bullets[i].SetStatus(battleMgr, biDmg, fCrtDam, iCrtRate, idNumber, iDamCnt, ShakeStrength, iVibrato, useFrom);
		}
	}

	public void ShotToFront( float ftime )
	{
		// Shot 0 keeps the direction to the target but travels only fDistance. For example, start
		// (0,0,0), target (10,0,0) and fDistance 6 give an end of (6,0,0), and the shot's right
		// axis points along +x.
		if( iTarget < 0 || twcShots.Length < 1 ) return;
		Vector3 v3endpos = battleMgr.GetTargetPos( bFriendlySkill, iTarget );
		Vector3 vLeft = (v3endpos - trfShotStart.position).normalized;
		v3endpos = trfShotStart.position + vLeft*fDistance;
		trfShots[0].position = trfShotStart.position;
		trfShots[0].right = vLeft;
		trfShots[0].gameObject.SetActive( true );
	    twcShots[0] = trfShots[0].DOMove(v3endpos, ftime).SetEase(Ease.Linear).SetAutoKill(true);
	}
	
	/// <summary>
	/// Spreads the shots evenly around a full circle, starting from the left and turning clockwise,
	/// 0.02 s apart; four shots get 0, -90, -180 and -270 degrees, which point left, up, right and
	/// down.
	/// </summary>
	IEnumerator ShotToAngle( float ftime )
	{
		float sum = 0;
		float addAngle = 360f/trfShots.Length;
		Vector3 v3dir = Vector3.left;
		
		for( int i = 0; i < trfShots.Length; i++ )
		{
			trfShots[i].position = trfShotStart.position;
			trfShots[i].gameObject.SetActive( true );
			Vector3 v3shotdir = Quaternion.Euler(0, 0, sum)*v3dir;
			twcShots[i] = trfShots[i].DOMove(trfShotStart.position + v3shotdir*fDistance, ftime).SetEase(Ease.Linear).SetAutoKill(true);
			trfShots[i].rotation = Quaternion.Euler(0,0,sum);
			yield return YieldInstructionCache.WaitForSeconds(0.02f);
			sum += -addAngle;
		}
	}

	public void ShotToAngleDelay( float ftime )
	{
		// Every shot is hidden first, so shots not yet launched by the coroutine stay out of view.
		for( int i = 0; i < trfShots.Length; i++ )
		{
			trfShots[i].gameObject.SetActive( false );
		}
		StartCoroutine( ShotToAngle(ftime) );
	}
	
	public void ThrowToTarget( float ftime )
	{
		Vector3 v3endpos;
		trfShots[0].position = trfShotStart.position;
		if(useFrom == 0)
		{
			v3endpos = battleMgr.GetTargetPos( true, battleMgr.GetTargetIndex(true, null) );
		}
		else
		{
			v3endpos = battleMgr.GetPlayerPos();
		}
		// The arc height is 0.3 of the distance to the target picked with GetTargetIndex(true,
		// null), even when useFrom sends the throw to the player; a distance of 10 gives a single
		// jump 3 high.
		float dist = Vector3.Distance(trfShotStart.position, battleMgr.GetTargetPos( true, battleMgr.GetTargetIndex(true, null) ));
		trfShots[0].rotation = Quaternion.identity;
		trfShots[0].DOJump( v3endpos, dist*0.3f, 1, ftime ).SetEase(Ease.OutCubic);
		// Int Random.Range gives a final z angle from 120 to 359 degrees, reached in 1 s.
		trfShots[0].DORotate( new Vector3(0, 0, Random.Range(120, 360)), 1f, RotateMode.Fast );
		
	}

	public void ThrowToFront( float ftime )
	{
		Vector3 v3endpos;
		
		trfShots[0].position = trfShotStart.position;
		
		// The throw goes right when GetIsFront is true and left otherwise, with a fixed arc height
		// of 4.
		if(battleMgr.GetIsFront(bFriendlySkill))
		{
			v3endpos = trfShotStart.position + Vector3.right*fDistance;
		}
		else
		{
			v3endpos = trfShotStart.position + Vector3.left*fDistance;
		}
		
		trfShots[0].DOJump( v3endpos, 4f, 1, ftime );
		
	}
	
	public void ThrowToRandom( float ftime )
	{
		StartCoroutine(ThrowToRandomDelay(ftime));
	}
	
	/// <summary>
	/// Each shot jumps to a random point within a radius of 8 to 14 around the start, 0.1 s apart;
	/// insideUnitSphere also gives a z offset.
	/// </summary>
	public IEnumerator ThrowToRandomDelay( float ftime )
	{
		Vector3 v3endpos;
		for(int i=0; i<trfShots.Length; i++)
		{
			trfShots[i].position = trfShotStart.position;
			v3endpos = trfShots[i].position + Random.insideUnitSphere * Random.Range(8,15);
			trfShots[i].rotation = Quaternion.identity;
			trfShots[i].DOJump( v3endpos, 4f, 1, ftime );
			trfShots[i].DORotate( new Vector3(0, 0, Random.Range(120, 360)), 1f, RotateMode.Fast );
			yield return YieldInstructionCache.WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// First stage of the chain: shot 0 jumps to the target in a fixed 0.5 s while the other
	/// sprites are hidden, and the repeat coroutine waits the same 0.5 s before it spawns children
	/// from SavePos[0].
	/// </summary>
	public void ThrowToRandomChain( float ftime )
	{
		for( int i = 1; i < sprShotItems.Length; i++ )
			sprShotItems[i].enabled = false;
		trfShots[0].position = trfShotStart.position;
		SavePos[0] = battleMgr.GetTargetPos( true, battleMgr.GetTargetIndex(true, null) );
		trfShots[0].rotation = Quaternion.identity;
		trfShots[0].DOJump( SavePos[0], 2f, 1, 0.5f );
		trfShots[0].DORotate( new Vector3(0, 0, Random.Range(120, 360)), 1f, RotateMode.Fast );
		StartCoroutine(ThrowToRandomChainRepeat(1, ftime));
	}
	/// <summary>
	/// iSplit must be set by SetSplit first because it is a divisor here. Each generation moves in
	/// half of ftime. With iSplit 2, shots 1 and 2 start from shot 0, then shots 3 and 4 from shot
	/// 1, and shots 5 and 6 from shot 2.
	/// </summary>
	public IEnumerator ThrowToRandomChainRepeat( int icnt, float ftime )
	{
		yield return new WaitForSeconds(0.5f);
		Vector3 v3endpos;
		ftime = ftime * 0.5f;
		int savecnt = 0;
		int splitnum = 2;
		int throwcnt = iSplit;
		for(int i=icnt; i<trfShots.Length; i++)
		{
			sprShotItems[i].enabled = true;
			// The parent is (i-1)/iSplit: with iSplit 2, i=5 gives parent 2.
			trfShots[i].position = SavePos[(i-1)/iSplit];
			
			// Integer division sets the radius per generation: splitnum 2 gives Range(8,9), which
			// is always 8, and splitnum 3 gives Range(6,6), which returns 6.
			v3endpos = trfShots[i].position + Random.insideUnitSphere * Random.Range(12/splitnum+2,14/splitnum+2);
			SavePos[i] = v3endpos;
			trfShots[i].rotation = Quaternion.identity;
			trfShots[i].DOMove( v3endpos, ftime );
			trfShots[i].DORotate( new Vector3(0, 0, Random.Range(120, 360)), 1f, RotateMode.Fast );
			// The last child of a generation waits for the move to finish and hides the earlier
			// sprites; then the boundary grows, for iSplit 2 from 2 to 6 to 14.
			if(i >= throwcnt)
			{
				yield return new WaitForSeconds(ftime);
				
				for(int j=0; j<throwcnt; j++)
				{
					sprShotItems[j].enabled = false;
				}
				throwcnt = iSplit + throwcnt*iSplit;
				splitnum += 1;
			}
			savecnt++;
		}
	}
	

	public void ShotToFrontHorizon( float ftime )
	{
		Vector3 v3endpos;
		// Horizontal shot that needs no target: right when GetIsFront is true, left otherwise.
		if(battleMgr.GetIsFront(bFriendlySkill))
		{
			v3endpos = trfShotStart.position + Vector3.right*fDistance;
		}
		else
		{
			v3endpos = trfShotStart.position + Vector3.left*fDistance;
		}
		trfShots[0].position = trfShotStart.position;
		trfShots[0].gameObject.SetActive( true );
	    twcShots[0] = trfShots[0].DOMove(v3endpos, ftime).SetEase(Ease.Linear).SetAutoKill(true);
	}
	
	/// <summary>
	/// Shot icol starts fDistance behind the offset start and moves to fDistance ahead over fTime;
	/// bfront, set by setFront, chooses the direction. For example, start (0,0), fx 1, fy 2,
	/// fDistance 10 and bfront true run from (-9,2) to (11,2).
	/// </summary>
	IEnumerator CrossScreenToTargetDelay( int icol, float fdelay )
	{
		Vector3 v3startpos;
		Vector3 v3start = trfShotStart.position + new Vector3(fx, fy, 0);
		Vector3 v3endpos;
		if(bfront)
		{
			v3startpos = v3start + Vector3.left*fDistance;
			v3endpos = v3start + Vector3.right*fDistance;
		}
		else
		{
			v3startpos = v3start + Vector3.right*fDistance;
			v3endpos = v3start + Vector3.left*fDistance;
		}
		trfShots[icol].position = v3startpos;
		// The shot is visible at its start point during the delay, before it moves.
		trfShots[icol].gameObject.SetActive( true );
		yield return new WaitForSeconds(fdelay);
		twcShots[icol] = trfShots[icol].DOMove(v3endpos, fTime).SetEase(Ease.Linear).SetAutoKill(true);
	}

	public void CrossScreenToTarget( int icol )
	{
		// A target must be set even though the move ignores it.
		if( iTarget < 0 || twcShots.Length < 1 ) return;
		StartCoroutine(CrossScreenToTargetDelay(icol, fDelayTime ));
	}
	
	public void ShotToTarget( float ftime )
	{
		// The previous target is passed so BattleMgr can pick a different one, and the result
		// replaces iTarget for the damage calls that follow.
		iTarget = battleMgr.GetTargetIndexExcept( bFriendlySkill, iTarget );
		if( iTarget < 0 || twcShots.Length < 1 ) return;

		Vector3 v3endpos = battleMgr.GetTargetPos( bFriendlySkill, iTarget );
		trfShots[0].position = trfShotStart.position;
		trfShots[0].gameObject.SetActive( true );
	    twcShots[0] = trfShots[0].DOMove(v3endpos, ftime).SetEase(Ease.OutQuint).SetAutoKill(true);
		// The angle is taken after the position reset, because the tween starts moving later, so
		// it is measured from the start point.
		float deg = Mathf.Atan2(v3endpos.y - trfShots[0].position.y, v3endpos.x - trfShots[0].position.x)*Mathf.Rad2Deg;
		trfShots[0].rotation = Quaternion.AngleAxis(deg, Vector3.forward);

	}
	
	//기본 공격 스킬용 , 다중 타겟 몬스터 투사체 지정 함수
	public void ShotToTargets( float ftime )
	{
		// One target index is requested per shot slot. A negative index hides that slot, and the
		// end positions line up with the indexes by slot.
		iTarget = battleMgr.GetTargetIndexExcept( bFriendlySkill, iTarget );
		int[] iendindexes;
		Vector3[] v3endposes;

		
		//아군 기술인가
		if( bFriendlySkill )
		{
			iendindexes = battleMgr.GetEnemyIndexes( twcShots.Length, iTarget );
			v3endposes = battleMgr.GetEnemyPoses( iendindexes );
		}
		else
		{
			iendindexes = battleMgr.GetFriendlyIndexes( twcShots.Length, iTarget );
			v3endposes = battleMgr.GetFriendlyPoses( iendindexes );
		}
		
		
		for( int i = 0, icount = iendindexes.Length; i < icount; i++ )
		{
			if( iendindexes[i] < 0 )
			{
				trfShots[i].gameObject.SetActive( false );
				continue;
			}
				
			// Stored for SendDamageMultiful, which deals the damage later and clears the list.
			iTargets.Add( iendindexes[i] );
			trfShots[i].position = trfShotStart.position;
			trfShots[i].gameObject.SetActive( true );
		    twcShots[i] = trfShots[i].DOMove(v3endposes[i], ftime).SetEase(Ease.Linear).SetAutoKill(true);
		}
		
	}
	
	//기본 공격 스킬용 , 한타겟 몬스터 투사체 지정 함수 2022. 1.12 
	public void ShotToTargetTrain( float ftime )
	{
		// Chain shot: the tween is kept alive, not auto-killed, so ShotTrainDamage can point it
		// elsewhere and restart it. With iMaxShot 3, iShot becomes 1 here and then 2, 3 and 4 on
		// arrivals, so three hits land.
		if( iTarget < 0 || twcShots.Length < 1 ) return;
		iShot++;
		trfShotStart.position = battleMgr.GetPlayerPos();
		Vector3 v3endpos = battleMgr.GetTargetPos( bFriendlySkill, iTarget );
		trfShots[0].position = trfShotStart.position;
		trfShots[0].gameObject.SetActive( true );
	    twcShots[0] = trfShots[0].DOMove(v3endpos, ftime).SetEase(Ease.Linear).SetAutoKill(false).OnComplete(ShotTrainDamage);
	}
	
	protected void ShotTrainDamage()
	{
		
		// Damage goes to the target just reached before a new one is chosen.
		SendDamageSingle();
		iShot++;
		if(iShot > iMaxShot)
		{
			twcShots[0].Kill(false);
			return;
		}
		// The next target is picked relative to the shot's position, excluding the one just hit;
		// if there is none, or it is more than 12 units away, the skill stops; otherwise the same
		// tween is re-pointed from where it is.
		iTarget = battleMgr.GetTargetIndexExceptObj( trfShots[0].position, bFriendlySkill, iTarget );
		float fdist = BattleMgr.SCalcDistance(trfShots[0].position, battleMgr.GetTargetPos( true, iTarget ));
		if( iTarget < 0 || fdist > 12.0f )
		{
			twcShots[0].Kill(false);
			StopSkill();
		}
		else
		{
			Vector3 v3endpos = battleMgr.GetTargetPos( bFriendlySkill, iTarget );
			twcShots[0].ChangeValues(trfShots[0].position, v3endpos);
		    twcShots[0].Restart();
		}
	}

	
	
	//기본 공격 스킬용, 단일 타겟 고정 함수
	void ShotToBounds()
	{
		// The skill faces the target found in the first collider's bounds, using the reversed
		// scale when the target is to its left. If that target is missing or dead, nothing is
		// done.
		iTarget = battleMgr.GetTargetPosInBounds(bFriendlySkill, colliders[0].bounds );
		
		if(trfSelf.position.x > battleMgr.GetTargetPos(true, iTarget).x)
		{
			trfSelf.localScale = Global.V3_1XRev;
		}
		else
		{
			trfSelf.localScale = Global.V3_1;
		}

		if(battleMgr.GetTarget(true, iTarget) == null || battleMgr.GetTarget(true, iTarget).GetDie())
		{
			return;
		}

		// With a negative index, normal speed is restored and idle is played, returning only if
		// idle was not already the current animation.
		if( iTarget < 0 )
		{
			skAnims[0].timeScale = 1;
			if(skAnims[0].AnimationName != "idle")
			{
				SetAnimation("idle");
				return;
			}
		}

		// Plays attack at triple speed and hits the current target.
		skAnims[0].timeScale = 3;
		SetAnimation("attack");
		SendDamageSingle();
	}
	
		
	/// <summary>
	/// Calls ShotToBounds every 0.2 s until ftime has elapsed or 100 calls have been made, so one
	/// run lasts at most about 20 s.
	/// </summary>
	public IEnumerator ShotToBoundsContinue( float ftime )
	{
		int icount = 0;
		float itick = 0;
		while(icount < 100 && itick < ftime)
		{
			ShotToBounds();
			icount++;
			yield return new WaitForSeconds( 0.2f );
			itick += 0.2f;
			if(itick >= ftime || icount >= 100)
			{
				StopCoroutine("ShotToBoundsContinue");
			}
		}
	}
	
	public void corShotToBoundsContinue( float ftime )
	{
		StartCoroutine(ShotToBoundsContinue( ftime ));
	}

	//소환기 사용 함수
	public void SetSummon()
	{
		// The summon runs for fPlayTime minus 2 seconds from the player position and attacks every
		// fSummonInterval seconds.
		summon.SetStatus(biDmg, fCrtDam, iCrtRate, fPlayTime - 2.0f, battleMgr.GetPlayerPos(), idNumber, fSummonInterval);
	}

	//*********************************스킬 효과 부분 *************************************
	//전체 공격 스킬용, 대미지 부여
	public void SendDamageAll()
	{
		// The debuff is applied before damage so that it is in place when the hit lands.
		DebuffAll( debuff );
		if(bFriendlySkill)
		{
			battleMgr.DamageToEnemyAll( biDmg, fCrtDam, iCrtRate );
		}
		else
		{
			battleMgr.DamageToFriendly( biDmg, fCrtDam, iCrtRate );
		}
	}
	
	//단일 공격 혹은 다중 공격 스킬용, 대미지 부여
	public void SendDamageSingle()
	{
		DebuffSingle( debuff );
		if( bFriendlySkill )
		{
			battleMgr.DamageToEnemy( iTarget, biDmg, fCrtDam, iCrtRate , ShakeStrength, iVibrato, idNumber );
		}
		else
		{
			battleMgr.DamageToFriendly( biDmg, fCrtDam, iCrtRate );
		}
	}

	//다중 타겟 스킬용, 대미지 부여
	public void SendDamageMultiful()
	{
		// Each stored target is hit with 0 shake strength and 10 vibrato instead of the skill's
		// own fields; clearing the list afterwards prevents a second call from hitting the same
		// targets again.
		for( int i = 0; i < iTargets.Count; i++ )
		{
			DebuffSingle( debuff );
			if( bFriendlySkill )
			{
				battleMgr.DamageToEnemy( iTargets[i], biDmg, fCrtDam, iCrtRate, 0f, 10, idNumber );
			}
			else
			{
				battleMgr.DamageToFriendly( biDmg, fCrtDam, iCrtRate );
			}
		}
		iTargets.Clear();
	}
	
	//범위 공격 스킬용, 대미지 부여
	public void SendDamageBounds( int boundindex )
	{
		// An index at or beyond the collider count is ignored; -1 is passed where the non-overlap
		// variant passes iDamCnt.
		if ( boundindex >= colliders.Length )
			return;

		DebuffBounds( debuff, boundindex );
		
		if( bFriendlySkill )
		{
			battleMgr.DamageToEnemy( colliders[boundindex].bounds, biDmg, fCrtDam, iCrtRate, idNumber, -1, ShakeStrength, iVibrato );
		}
		else
		{
			battleMgr.DamageToFriendly( colliders[boundindex].bounds, biDmg, fCrtDam, iCrtRate, -1 );
		}
	
	}

	// 테이블 데이터 추가, 데미지 폭발 횟수 세는 함수 160224 
	//1번 공격, 모든 몬스터 최소1마리에게 타격부터
	public void SendDamageBoundsDt( int boundindex )
	{
		// Same as SendDamageBounds, but fDistance goes to the Dt calls as well.
		if ( boundindex >= colliders.Length )
			return;

		DebuffBounds( debuff, boundindex );
		
		if( bFriendlySkill )
		{
			battleMgr.DamageToEnemyDt( colliders[boundindex].bounds, biDmg, fCrtDam, iCrtRate, idNumber, -1, ShakeStrength, iVibrato, fDistance );
		}
		else
		{
			battleMgr.DamageToFreiendlyDt( colliders[boundindex].bounds, biDmg, fCrtDam, iCrtRate, -1, fDistance );
		}
	
	}
	

	//지속공격 flame 스킬 용
	public void CorSendDamageBoundsContinue( float ftime )
	{
		StartCoroutine(SendDamageBoundsContinue(ftime));
	}
	/// <summary>
	/// Hits the first collider's area immediately and then every 0.2 s while the elapsed time is
	/// below ftime; ftime 0.5 gives hits at 0, 0.2 and 0.4 s.
	/// </summary>
	IEnumerator SendDamageBoundsContinue( float ftime )
	{
		//0번째의 바운드,콜리더 를 사용하는 함수사용
		float itick = 0;
		
		while( ftime > itick )
		{
			DebuffBounds( debuff, 0 );
		
			if( bFriendlySkill )
			{
				battleMgr.DamageToEnemy( colliders[0].bounds, biDmg, fCrtDam, iCrtRate, idNumber, -1, ShakeStrength, iVibrato );
			}
			else
			{
				battleMgr.DamageToFriendly( colliders[0].bounds, biDmg, fCrtDam, iCrtRate, -1 );
			}
			
			yield return YieldInstructionCache.WaitForSeconds(0.2f);
			itick += 0.2f;
		}
	}
	
	//로보트4 불꽃레퍼토리, 데미지 확률에 데미지 중첩 허용안하기 추가 181115 -현재 확률은 전부 1로 되어 있음. 150116
	public void corSendDamageBoundsContinueNOL( float ftime )
	{
		StartCoroutine(SendDamageBoundsContinueNOL(ftime));
	}
	/// <summary>
	/// Same loop, but every 0.1 s and with iDamCnt in place of -1.
	/// </summary>
	IEnumerator SendDamageBoundsContinueNOL( float ftime )
	{
		//0번째의 바운드,콜리더 를 사용하는 함수사용
		float itick = 0;
		
		while( ftime > itick )
		{
			
			DebuffBounds( debuff, 0 );
		
			if( bFriendlySkill )
			{
				battleMgr.DamageToEnemy( colliders[0].bounds, biDmg, fCrtDam, iCrtRate, idNumber, iDamCnt, ShakeStrength, iVibrato );
			}
			else
			{
				battleMgr.DamageToFriendly( colliders[0].bounds, biDmg, fCrtDam, iCrtRate, iDamCnt );
			}
			
			yield return YieldInstructionCache.WaitForSeconds(0.1f);
			itick += 0.1f;
		}
	}
	
	//범위 공격 추가 - 단일 대미지 부여 및 데미지 총 상값 필요한 함수, 로보트 4 불꽃레퍼토리 데미지 증첩 방지 181115 
	//*꼭 빈부분 채우고 int temp에 담게 해야함. 빈부분이 있으면 카운트가 0도 발생하니까(ex: if(int! = 0) 
	public void SendDamageBoundsNonOverLapping( int boundindex )
	{
		// Same as SendDamageBounds, except that iDamCnt is passed instead of -1.
		if ( boundindex >= colliders.Length )
			return;

		DebuffBounds( debuff, boundindex );
		
		if( bFriendlySkill )
		{
			battleMgr.DamageToEnemy( colliders[boundindex].bounds, biDmg, fCrtDam, iCrtRate, idNumber, iDamCnt, ShakeStrength, iVibrato );
		}
		else
		{
			battleMgr.DamageToFriendly( colliders[boundindex].bounds, biDmg, fCrtDam, iCrtRate, iDamCnt );
		}
	}
	
	//불꽃 레퍼토리 증첩 안됨 카운트 추가. 
	public void AddDamCnt()
	{
		iDamCnt++;
	}

	public void RushToEnemy(float fdt)
	{
		if(useFrom == 0)
		{
			// Passes the duration and useFrom's value, which is 0 in this branch.
			battleMgr.RushToEnemy(fdt, 0);
		}
		else
		{
			battleMgr.RushToEnemy(fdt, useFrom);
		}
	}
	
	// 러시 함수
	public void RushToDir(int dir)
	{
		// Moves using fDistance and the facing stored by setFront.
		battleMgr.RushToDir(dir, fDistance, bfront);
	}
		
	//******************************** 디버프 부분 **********************************
	public void DebuffSingle( TorbeLor.eSkillDebuff eDebuff )
	{
		// Any value not listed, including Pull, applies nothing here.
		switch( eDebuff )
		{
			case TorbeLor.eSkillDebuff.Stun:
				DebuffStunSingle();
				break;
			case TorbeLor.eSkillDebuff.DecMove:
				DebuffDecMovSingle();
				break;
			case TorbeLor.eSkillDebuff.Push:
				DebuffPushSingle();
				break;
			case TorbeLor.eSkillDebuff.DamageSec:
				DebuffDamageSecSingle();
				break;
		}
	}
	
	public void DebuffBounds( TorbeLor.eSkillDebuff eDebuff, int boundsIndex )
	{
		// Pull is handled only by this bounds dispatcher.
		switch( eDebuff )
		{
			case TorbeLor.eSkillDebuff.Stun:
				DebuffStunBounds( boundsIndex );
				break;
			case TorbeLor.eSkillDebuff.DecMove:
				DebuffDecMovBounds( boundsIndex );
				break;
			case TorbeLor.eSkillDebuff.Push:
				DebuffPushBounds( boundsIndex );
				break;
			case TorbeLor.eSkillDebuff.DamageSec:
				DebuffDamageSecBounds( boundsIndex );
				break;
			case TorbeLor.eSkillDebuff.Pull:
				DebuffPushPullBounds( boundsIndex );
				break;
		}
	}
	
	public void DebuffAll( TorbeLor.eSkillDebuff eDebuff )
	{
		switch( eDebuff )
		{
			case TorbeLor.eSkillDebuff.Stun:
				DebuffStunAll();
				break;
			case TorbeLor.eSkillDebuff.DecMove:
				DebuffDecMovAll();
				break;
			case TorbeLor.eSkillDebuff.Push:
				DebuffPushAll();
				break;
			case TorbeLor.eSkillDebuff.DamageSec:
				DebuffDamageSecAll();
				break;
		}
	}
	
	//이속 감소 적용(전체)
	public void DebuffDecMovAll()
	{
		// The rate is the debuff value over RateMaxBi, both cast to float; a value a quarter of
		// RateMaxBi gives 0.25.
		float	frate = (float)biDebuffValue / (float)TorbeLor.dConst.RateMaxBi;
		if( bFriendlySkill )
		{
			battleMgr.DecMovToEnemyAll( fDebuffTime, frate );
		}
		else
		{
			battleMgr.DecMovToFriendlyAll( fDebuffTime, frate );
		}
	}

	//이속 감소 적용(단일 대상)
	public void DebuffDecMovSingle()
	{
		float	frate = (float)biDebuffValue / (float)TorbeLor.dConst.RateMaxBi;
		if( bFriendlySkill )
		{
			battleMgr.DecMovToEnemy( iTarget, fDebuffTime, frate );
		}
		else
		{
			battleMgr.DecMovToFriendly( fDebuffTime, frate );
		}
	}
	
	//이속 감소 적용(범위)
	public void DebuffDecMovBounds( int boundindex )
	{
		if ( boundindex >= colliders.Length )
			return;
	
		float	frate = (float)biDebuffValue / (float)TorbeLor.dConst.RateMaxBi;
		if( bFriendlySkill )
		{
			battleMgr.DecMovToEnemy( colliders[boundindex].bounds, fDebuffTime, frate );
		}
		else
		{
			battleMgr.DecMovToFriendly( colliders[boundindex].bounds, fDebuffTime, frate );
		}
	}
	
	//지속 대미지 적용(전체)
	public void DebuffDamageSecAll()
	{
		if( bFriendlySkill )
		{
			battleMgr.DamageSecToEnemyAll( fDebuffTime, biDebuffValue, fCrtDam, iCrtRate, idNumber );
		}
		else
		{
			battleMgr.DamageSecToFriendlyAll( fDebuffTime, biDebuffValue, fCrtDam, iCrtRate );
		}
	}

	//지속 대미지 적용(단일 대상)
	public void DebuffDamageSecSingle()
	{
		if( bFriendlySkill )
		{
			// biDebuffValue is passed as the damage amount of the damage-over-time effect.
			battleMgr.DamageSecToEnemy( iTarget, fDebuffTime, biDebuffValue, fCrtDam, iCrtRate, idNumber );
		}
		else
		{
			battleMgr.DamageSecToFriendly( fDebuffTime, biDebuffValue, fCrtDam, iCrtRate );
		}
	}
	
	//지속 대미지 적용(범위)
	public void DebuffDamageSecBounds( int boundindex )
	{
		if( boundindex >= colliders.Length )
			return;
		
		if( bFriendlySkill )
		{
			battleMgr.DamageSecToEnemy( colliders[boundindex].bounds, fDebuffTime, biDebuffValue, fCrtDam, iCrtRate, iDamCnt, idNumber );
		}
		else
		{
			battleMgr.DamageSecToFriendly( colliders[boundindex].bounds, fDebuffTime, biDebuffValue, fCrtDam, iCrtRate, iDamCnt );
		}
	}

	//스턴 디버프 발동(전체)
	public void DebuffStunAll()
	{
		if( bFriendlySkill )
		{
			battleMgr.StunToEnemyAll( fDebuffTime );
		}
		else
		{
			battleMgr.StunToFriendlyAll( fDebuffTime );
		}
	}
	
	//스턴 디버프 발동(단일 타겟)
	public void DebuffStunSingle()
	{
		if( bFriendlySkill )
		{
			battleMgr.StunToEnemy( iTarget, fDebuffTime );
		}
		else
		{
			battleMgr.StunToFriendly( fDebuffTime );
		}
	}
	
	//스턴 디버프 발동(범위)
	public void DebuffStunBounds( int boundindex )
	{
		if( boundindex >= colliders.Length )
			return;
		
		if( bFriendlySkill )
		{
			battleMgr.StunToEnemy( colliders[boundindex].bounds, fDebuffTime );
		}
		else
		{
			battleMgr.StunToFriendly( colliders[boundindex].bounds, fDebuffTime );
		}
	}
	
	//몬스터 밀기 디버프(전체)
	public void DebuffPushAll()
	{
		float	frate = (float)biDebuffValue / (float)TorbeLor.dConst.RateMaxBi;
		if( bFriendlySkill )
		{
			battleMgr.PushToEnemyAll( frate );
		}
		else
		{
			battleMgr.PushToFriendlyAll( frate );
		}
	}

	//몬스터 밀기 디버프(단일 대상)
	public void DebuffPushSingle()
	{
		// The same ratio as the slow; push calls also carry iDamCnt.
		float	frate = (float)biDebuffValue / (float)TorbeLor.dConst.RateMaxBi;
		if( bFriendlySkill )
		{
			//폭파 추가로 인한 카운트 추가 , 폭파 횟수가 총 대미지에 적용되는 함수 160224
			battleMgr.PushToEnemy( iTarget, frate, iDamCnt );
		}
		else
		{
			//폭파 추가로 인한 카운트 추가 , 폭파 횟수가 총 대미지에 적용되는 함수 160224
			battleMgr.PushToFriendly( frate, iDamCnt );
		}
	}
	
	//몬스터 밀기 디버프(범위)
	public void DebuffPushBounds( int boundindex )
	{
		if( boundindex >= colliders.Length )
			return;
		
		float	frate = (float)biDebuffValue / (float)TorbeLor.dConst.RateMaxBi;
		if( bFriendlySkill )
		{
			battleMgr.PushToEnemy( colliders[boundindex].bounds, frate, iDamCnt );
		}
		else
		{
			battleMgr.PushToFriendly( colliders[boundindex].bounds, frate, iDamCnt );
		}
	}

	/// <summary>
	/// The shot at the same index as the collider is passed as the anchor, so trfShots needs at
	/// least as many entries as the colliders used here.
	/// </summary>
	public void DebuffPushPullBounds( int boundindex )
	{
		if( boundindex >= colliders.Length )
			return;
		
		if( bFriendlySkill )
		{
			battleMgr.PullToEnemy( colliders[boundindex].bounds, biDebuffValue, trfShots[boundindex] );
		}
		else
		{
			battleMgr.PullToFriendly( colliders[boundindex].bounds, biDebuffValue, trfShots[boundindex] );
		}
	}
	
	//******************************** 스킬 종류 부분 **********************************
	
	//치유 스킬용 대상 지정(전체)
	public void SendHealAll()
	{
		// Healing is the mirror of damage: a friendly skill heals its own side with
		// HealToFriendly(fRate), and the single-target friendly heal makes the same call.
		if( bFriendlySkill )
		{
			battleMgr.HealToFriendly(fRate);
		}
		else
		{
			battleMgr.HealToEnemyAll(fRate);
		}
	}
	
	//치유 스킬용 대상 지정(단일 대상)
	public void SendHealSingle()
	{
		if( bFriendlySkill )
		{
			battleMgr.HealToFriendly(fRate);
		}
		else
		{
			battleMgr.HealToEnemy(iTarget, fRate);
		}
	}
	
	//치유 스킬용 대상 지정(범위)
	public void SendHealRange( int boundindex )
	{
		// An index at or beyond the collider count is ignored.
		if( boundindex >= colliders.Length )
			return;
		
		
		if( bFriendlySkill )
		{
			battleMgr.HealToFriendly(colliders[boundindex].bounds, fRate);
		}
		else
		{
			battleMgr.HealToEnemy(colliders[boundindex].bounds, fRate);
		}
	}
	
	
	//******************************스킬 재생 부분 *********************************
	public void StartSkill(bool bfriendskill, float fcrtdam, int icrtrate, BigInteger biDmg, Transform trfuse, Transform trftarget, int itarget, bool bright)
	{
		// The AtUse and AtTarget types place the skill once at that transform's position, while
		// the Trace types also store it in trfTrace for LateUpdate to follow. Only the One types
		// set iTarget and reset iShot. An unlisted type starts nothing.
		switch( skillType )
		{
			case TorbeLor.eSkillType.RangeValueAtUse:
				StartSkillRange(bfriendskill, trfuse.position, fcrtdam, icrtrate, biDmg, bright);
				break;
			case TorbeLor.eSkillType.RangeValueAtTarget:
				StartSkillRange(bfriendskill, trftarget.position, fcrtdam, icrtrate, biDmg, bright);
				break;
			case TorbeLor.eSkillType.RangeValueTraceUse:
				StartSkillRangeTrace(bfriendskill, trfuse, fcrtdam, icrtrate, biDmg, bright);
				break;
			case TorbeLor.eSkillType.RangeValueTraceTarget:
				StartSkillRangeTrace(bfriendskill, trftarget, fcrtdam, icrtrate, biDmg, bright);
				break;
			case TorbeLor.eSkillType.OneValueAtUse:
				StartSkillTarget(bfriendskill, trfuse.position, fcrtdam, icrtrate, biDmg, bright, itarget);
				break;
			case TorbeLor.eSkillType.OneValueAtTarget:
				StartSkillTarget(bfriendskill, trftarget.position, fcrtdam, icrtrate, biDmg, bright, itarget);
				break;
			case TorbeLor.eSkillType.OneValueTraceUse:
				StartSkillTargetTrace(bfriendskill, trfuse, fcrtdam, icrtrate, biDmg, bright, itarget);
				break;
			case TorbeLor.eSkillType.OneValueTraceTarget:
				StartSkillTargetTrace(bfriendskill, trftarget, fcrtdam, icrtrate, biDmg, bright, itarget);
				break;
		}
	}
	
	//싱글 타겟 대미지 부여, 스킬 캐스팅 대상 x,y 내장
	protected void StartSkillTarget( bool bfriendskill, Vector3 v3pos, float fcrtdam, int icrtrate, BigInteger bidmg, bool bright, int itarget )
	{
		// A call while the skill is playing is ignored, so a second start never restarts a running
		// skill.
		if( bPlaying ) return;
		
		bPlaying = true;
		
		bFriendlySkill = bfriendskill;
		fCrtDam = fcrtdam;
		iCrtRate = icrtrate;
		biDmg = bidmg;
		iTarget = itarget;
		iShot = 0;
		trfSelf.position = v3pos;
		// Only skills without particle systems are flipped to face bright.
		if( ptcEffects.Length == 0 )
			ChangeFront( bright );
		
		gameObject.SetActive( true );
		
		StartCoroutine("PlaySkill");
	}

	//싱글 타겟 대미지 부여, 트레이서 대상 지정
	protected void StartSkillTargetTrace( bool bfriendskill, Transform trftrace, float fcrtdam, int icrtrate, BigInteger bidmg, bool bright, int itarget )
	{
		if( bPlaying ) return;
		
		// Stored for LateUpdate, which follows it only when bTrace is set.
		trfTrace = trftrace;
		bPlaying = true;
		
		bFriendlySkill = bfriendskill;
		fCrtDam = fcrtdam;
		iCrtRate = icrtrate;
		biDmg = bidmg;
		iTarget = itarget;
		iShot = 0;
		trfSelf.position = trftrace.position;
		if( ptcEffects.Length == 0 )
			ChangeFront( bright );

		gameObject.SetActive( true );
		
		StartCoroutine("PlaySkill");
	}

	//다중 타겟 대미지 부여, 위치지정 x,y
	protected void StartSkillRange( bool bfriendskill, Vector3 v3pos, float fcrtdam, int icrtrate, BigInteger bidmg, bool bright )
	{
		// Range start: the previous iTarget and iShot are kept, so the single-target shots depend
		// on earlier values.
		if( bPlaying ) return;
		
		bPlaying = true;
		
		bFriendlySkill = bfriendskill;
		fCrtDam = fcrtdam;
		iCrtRate = icrtrate;
		biDmg = bidmg;
		trfSelf.position = v3pos;
		if( ptcEffects.Length == 0 )
			ChangeFront( bright );

		gameObject.SetActive( true );
		
		StartCoroutine("PlaySkill");
	}

	//다중 타겟 대미지 부여, 트레이서 대상 지정
	protected void StartSkillRangeTrace( bool bfriendskill, Transform trftrace, float fcrtdam, int icrtrate, BigInteger bidmg, bool bright )
	{
		if( bPlaying ) return;
		
		trfTrace = trftrace;
		bPlaying = true;
		
		bFriendlySkill = bfriendskill;
		fCrtDam = fcrtdam;
		iCrtRate = icrtrate;
		biDmg = bidmg;
		trfSelf.position = trftrace.position;
		if( ptcEffects.Length == 0 )
			ChangeFront( bright );

		gameObject.SetActive( true );
		
		StartCoroutine("PlaySkill");
	}
}
