/*
 * Simulates and draws one mech combatant. Each Update runs these steps in order: read input from
 * the pad, from the CPU debug pad or from nothing; run the mode state machine, which moves the
 * body and starts attacks; resolve collisions; place the camera; pose the skeleton from animation
 * or from a ragdoll; fire; then tick energy and timers. Network instances skip input, the mode
 * machine and firing, and take their state from SetPosData instead. The m_Btn* and stick fields
 * are written by the control step and read by ShotControl and the mode handlers in the same
 * Update. CheckDamage can switch the mech to Down, which builds a RigidBody ragdoll that drives
 * the pose until Stand resumes animation.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using DrawSystem360;

namespace XboxMechShooter{
public class Player{
  /// <summary>
  /// Player reads the default pad, CPU reads debug input from pad index 1, and Network gets no
  /// local input or mode logic because its state arrives through SetPosData.
  /// </summary>
  public enum ControlType{
    Player, CPU, Network
  }

  /// <summary>
  /// End is entered only from Down when life is zero. Update's mode switch has no End case, so an
  /// ended mech only keeps its ragdoll collision and ragdoll pose.
  /// </summary>
  enum Mode{
    Wait, Run, Jump, Land, Dash, Brake, DashShot, Attack, Weapon, Down, Stand, End
  }

  /// <summary>
  /// Each value is cast and used directly as a bone index into m_Posture, so the order matters.
  /// </summary>
  enum JointID{
    Waist, Breast, S_hatch_l, S_hatch_r, Shoulder_l, Arm_up_l, Arm_up2_l, Arm_l,
    Shoulder_r, Arm_up_r, Arm_up2_r, Arm_r, Crotch_l, Leg_l, Foot_l, Toe_l,
    Crotch_r, Leg_r, Foot_r, Toe_r
  };

  /// <summary>
  /// Left-hand weapon granted by CheckItem. Mine is placed at once from Wait or Run; the others go
  /// through Weapon mode.
  /// </summary>
  public enum LWeaponType{
    None, Tomahawk, Phalanx, Hornet, Bomb, Mine
  };
 
  /// <summary>
  /// Picks the left or right VS bullet variant in GetBulletType. It is set from the right stick
  /// during VS lock-on, or by the CPU debug latch.
  /// </summary>
  public enum OffsetType{
    None, Left, Right
  };

  /// <summary>
  /// m_ModeTimer counts Update calls spent in the current mode; transitions reset it where the next
  /// handler depends on it.
  /// </summary>
  Mode m_Mode;
  int m_ModeTimer;
  ControlType m_ControlType;
  int m_TextureID;
  int m_PlayerIndex;

  /// <summary>
  /// Life is clamped at 0 in CheckDamage; reaching 0 sends the mech to Down and later to End.
  /// </summary>
  int m_Life;
  int m_LifeMax;
  /// <summary>
  /// While above zero, CheckDamage ignores hits. Render skips the body on odd values, so 45 gives a
  /// blinking recovery.
  /// </summary>
  int m_NoDamageTimer;
  /// <summary>
  /// Counts down from 10 and reaches the shader as m_DamageFlash/20, so 10 gives 0.5.
  /// </summary>
  int m_DamageFlash;
  /// <summary>
  /// Battle timer value at the moment life reached zero.
  /// </summary>
  int m_DeadTime;
  bool m_Damaged;
  /// <summary>
  /// Right-weapon energy. A normal shot costs m_RWEnergyCost (5); a jump shot or dash shot costs
  /// m_RWEnergyCost2 (40). From 80 that allows 16 normal shots: the 16th leaves 0, which is below
  /// 5, so charging starts and refills 2 per Update, taking 40 Updates.
  /// </summary>
  int m_RWEnergy;
  int m_RWEnergyMax;
  int m_RWEnergyCost;
  int m_RWEnergyCost2;
  bool m_RWEnergyCharge;
  /// <summary>
  /// Set to m_RWAutoChargeTimerMax (30) after each shot. Once it reaches zero, energy regains 1 per
  /// Update if not charging.
  /// </summary>
  int m_RWAutoChargeTimer;
  int m_RWAutoChargeTimerMax;

  /// <summary>
  /// Set by Jump and cleared after one jump shot, so each jump allows at most one.
  /// </summary>
  bool m_JumpShotEnable;
  /// <summary>
  /// Decided in Dash from whether the target lies ahead; a right-trigger press during Dash then
  /// becomes a melee Attack instead of a DashShot.
  /// </summary>
  bool m_EnableAttack;
  /// <summary>
  /// Fist timer runs 15 Updates. While it is above zero and m_AttckExist is set, CheckAttack runs
  /// each Update. The first hit clears m_AttckExist, so a punch damages at most once.
  /// </summary>
  int m_FistDispTimer;
  bool m_AttckExist;
  LWeaponType m_LWeapon;
  int m_LWeaponCount;

  /// <summary>
  /// Rewritten every Update by PlayerControl, CPUControl or NullControl. m_BtnRWNow means the
  /// trigger is held; the other buttons are press events.
  /// </summary>
  Vector2 m_LStick;
  Vector2 m_RStick;
  bool m_BtnRWNow;
  bool m_BtnRWOn;
  bool m_BtnDash;
  bool m_BtnJump;
  bool m_BtnLockOn;
  bool m_BtnLW;

  /// <summary>
  /// m_Pos is the foot position on the ground; the hit sphere and collision probes sit 1 unit above
  /// it.
  /// </summary>
  Vector3 m_Pos;
  float m_Dir;
  float m_CamDir;
  float m_CamPitch;
  Vector3 m_CamTag;
  Vector3 m_CamPos;
  /// <summary>
  /// Height the camera follows. In ragdoll it is the larger of waist minus 1 and the ground height.
  /// </summary>
  float m_CamHeight;

  /// <summary>
  /// m_Frame advances 2 per Update for local instances. m_MotionTimer/m_MotionTimerMax is the
  /// weight for blending into a new motion. m_MotionLerpTimer blends a stored pose back in over 5
  /// Updates.
  /// </summary>
  float m_Frame;
  int m_MotionID;
  int m_MotionTimer;
  int m_MotionTimerMax;
  int m_MotionLerpTimer;
  bool m_MotionLoop;
  Posture m_Posture;

  /// <summary>
  /// m_DashSpeed is a per-Update displacement, not a unit direction; Dash sets it to length 0.8, or
  /// 1.0 with power-up.
  /// </summary>
  float m_JumpSpeed;
  Vector3 m_DashSpeed;
  float m_AttackSpeed;
  bool m_DoubleDashEnable;
  /// <summary>
  /// m_ShotTimer ramps 0..5 while the trigger is held, and FireControl fires only at 5.
  /// m_ShotInterval spaces shots. m_ShotHoldTimer delays the ramp-down after a jump shot.
  /// </summary>
  int m_ShotTimer;
  int m_ShotTimerMax;
  int m_ShotInterval;
  int m_ShotIntervalMax;
  int m_ShotHoldTimer;
  /// <summary>
  /// m_BodyRotate is the yaw the chest is twisted to face in MotionControl. m_WeaponPitch tilts the
  /// right arm toward the target.
  /// </summary>
  float m_BodyRotate;
  float m_WeaponPitch;

  /// <summary>
  /// -1 means no target. Otherwise it is an index understood by Battle.
  /// </summary>
  int m_TargetIndex;
  Vector3 m_TargetPos;

  /// <summary>
  /// m_PowerUpTimer counts Updates of power-up (300 from a pickup). m_PowerUpValue eases between 0
  /// and 1 and drives speed and the render tint.
  /// </summary>
  int m_PowerUpTimer;
  float m_PowerUpValue;

  /// <summary>
  /// Non-null only while downed. m_RagDollMatrix is rebuilt from the ragdoll's core points, and the
  /// limb positions below are cached by CalcRagDollPos.
  /// </summary>
  RigidBody m_RagDoll;
  Matrix m_RagDollMatrix;
  Vector3 m_LShoulderPos;
  Vector3 m_LArmPos;
  Vector3 m_LHandPos;
  Vector3 m_RShoulderPos;
  Vector3 m_RArmPos;
  Vector3 m_RHandPos;

  /// <summary>
  /// Set to 30 by SetRagdoll; while it is above zero, RagDollMotionControl emits fading particles
  /// from the limbs.
  /// </summary>
  int m_DownParticleTimer;

  /// <summary>
  /// Wave source passed to Map.SetWave each Update. Modes raise these values, and Update decays
  /// both by 10% per call.
  /// </summary>
  float m_WaterHeight;
  float m_WaterRadius;
  /// <summary>
  /// Cleared by Down and set again the first time the ragdoll reports bound, so the landing effect
  /// and sound play once per fall.
  /// </summary>
  bool m_DownLanding;

  /// <summary>
  /// Foot positions from the previous Update, used by EffDash to fill the trail between frames.
  /// </summary>
  Vector3[] m_DashEffPos;

  OffsetType m_FireOffset;

  /// <summary>
  /// Debug latches for CPU control. They persist across Updates until pad 1 presses Y.
  /// </summary>
  int m_CPUMove;
  int m_CPUJump;
  int m_CPUShot;

  /// <summary>
  /// Seeds every field and ends with Update(false), so the posture, camera and effects are computed
  /// before the first Render without acting on input.
  /// </summary>
  public void Initialize(int idx, Vector3 pos, float dir, ControlType ctrltype, int texid){
    m_PlayerIndex = idx;
    m_ControlType = ctrltype;
    m_TextureID = texid;

    m_Mode = Mode.Wait;
    m_ModeTimer = 0;
    m_Dir = dir;
    m_Pos = pos;
    // The spawn height is replaced with the terrain height, so callers only need X and Z.
    m_Pos.Y = Map.GetHeight(m_Pos.X, m_Pos.Z);
    m_CamDir = m_Dir;
    m_LStick = new Vector2(0.0f, 0.0f);

    // GetCameraPos reads m_Pos, m_CamHeight and m_CamDir, so those must be set before this call.
    m_CamHeight = m_Pos.Y;
    GetCameraPos(out m_CamTag, out m_CamPos);

    m_Frame = 0.0f;
    m_MotionID = (int)Game1.MotionID.Robo00Default;
    m_MotionTimerMax = 5;
    m_MotionTimer = m_MotionTimerMax;
    m_MotionLerpTimer = 0;
    m_MotionLoop = true;
    m_Posture = new Posture();
    // The posture is built from the Robo00 bone data that MotionControl and the ragdoll code later
    // index with JointID values.
    m_Posture.Initialize(Game1.m_BoneData[(int)Game1.BoneID.Robo00]);

    m_JumpSpeed = 0.0f;
    m_DashSpeed = Vector3.Zero;
    m_AttackSpeed = 0.0f;
    m_DoubleDashEnable = true;
    m_ShotTimer = 0;
    m_ShotTimerMax = 5;
    m_ShotInterval = 0;
    m_ShotIntervalMax = 3;
    m_ShotHoldTimer = 0;
    m_BodyRotate = 0.0f;
    m_WeaponPitch = 0.0f;

    // In VS mode there are two players, so the target is the other one: 0 targets 1 and 1 targets
    // 0.
    if (Battle.IsVSMode())
      m_TargetIndex = (m_PlayerIndex+1)%2;
    else
      m_TargetIndex = -1;
    m_TargetPos = new Vector3(0.0f, 0.0f, 0.0f);

    m_NoDamageTimer = 0;
    m_DamageFlash = 0;

    m_DashEffPos = new Vector3[2];
    for(int i = 0; i < m_DashEffPos.Length; i++)
      m_DashEffPos[i] = new Vector3(0.0f, 0.0f, 0.0f);

    m_LifeMax = Params.m_PlayerLife;
    m_Life = m_LifeMax;
    m_RWEnergyMax = 80;
    m_RWEnergy = m_RWEnergyMax;
    m_RWEnergyCost = 5;
    m_RWEnergyCost2 = 40;
    m_RWEnergyCharge = false;
    m_RWAutoChargeTimer = 0;
    m_RWAutoChargeTimerMax = 30;
    m_DeadTime = 0;
    m_JumpShotEnable = false;
    m_Damaged = false;

    m_EnableAttack = false;
    m_FistDispTimer = 0;
    m_AttckExist = false;
    m_LWeapon = LWeaponType.None;
    m_LWeaponCount = 0;

    m_WaterHeight = 0.0f;
    m_WaterRadius = 0.0f;
    m_DownLanding = true;

    m_PowerUpTimer = 0;
    m_PowerUpValue = 0.0f;

    m_FireOffset = OffsetType.None;

    m_CPUMove = 0;
    m_CPUJump = 0;
    m_CPUShot = 0;

    m_RagDoll = null;
    m_RagDollMatrix = Matrix.Identity;
    m_LShoulderPos = Vector3.Zero;
    m_LArmPos = Vector3.Zero;
    m_LHandPos = Vector3.Zero;
    m_RShoulderPos = Vector3.Zero;
    m_RArmPos = Vector3.Zero;
    m_RHandPos = Vector3.Zero;

    m_DownParticleTimer = 0;

    // With ctrl false the input is cleared and no mode step runs, but the pose, camera and timers
    // still advance once.
    Update(false);
  }

  /// <summary>
  /// Per-tick step. FireControl runs after MotionControl, so muzzle positions use this Update's arm
  /// matrix rather than the previous one.
  /// </summary>
  public void Update(bool ctrl){
    // Dead mechs and calls with ctrl false get cleared input, so nothing that follows sees a
    // button.
    if(m_Life > 0 && ctrl){
      switch(m_ControlType){
        case ControlType.Player:
          PlayerControl();
          break;
        case ControlType.CPU:
          CPUControl();
          break;
        case ControlType.Network:
          NullControl();
          break;
      }
    }else{
      NullControl();
    }

    // Network instances never run ShotControl or a mode handler; their mode and timers come from
    // SetPosData.
    if(ctrl && m_ControlType != ControlType.Network){
      ShotControl();

      switch(m_Mode){
        case Mode.Wait:
          ModeWait();
          break;
        case Mode.Run:
          ModeRun();
          break;
        case Mode.Jump:
          ModeJump();
          break;
        case Mode.Land:
          ModeLand();
          break;
        case Mode.Dash:
          ModeDash();
          break;
        case Mode.Brake:
          ModeBrake();
          break;
        case Mode.DashShot:
          ModeDashShot();
          break;
        case Mode.Attack:
          ModeAttack();
          break;
        case Mode.Weapon:
          ModeWeapon();
          break;
        case Mode.Down:
          ModeDown();
          break;
        case Mode.Stand:
          ModeStand();
          break;
      }
    }

    m_CamHeight = m_Pos.Y;

    if(m_ControlType != ControlType.Network){
      // Running and shooting at a target swaps in the run-shot motion and turns the chest toward
      // the camera yaw. During the ramp the chest eases through GameMath.CloseAngle with 0.25; at
      // full ramp it snaps to the camera yaw.
      if(m_ShotTimer > 0 && m_Mode == Mode.Run && m_TargetIndex != -1){
        if(m_MotionID == (int)Game1.MotionID.Robo00Run)
          m_MotionID = (int)Game1.MotionID.Robo00RunShot;
        if(m_ShotTimer < m_ShotTimerMax){
          m_BodyRotate = GameMath.CloseAngle(m_BodyRotate, m_CamDir, 0.25f);
        }else{
          m_BodyRotate = m_CamDir;
        }
      }else{
        m_BodyRotate = m_Dir;
      }

      // While downed, the ragdoll's centroid is pushed out of enemies and objects; otherwise the
      // feet position is.
      if(m_Mode == Mode.Down || m_Mode == Mode.End){
        RagDollColiControl();
      }else{
        ColiControl();
      }

      Battle.CheckMine(m_PlayerIndex, m_Pos);

    }else{
      // Network ragdolls are stepped here in place of ModeDown. The breast is the midpoint of
      // points 2 and 6, the head of 1 and 5, and the waist of 3 and 7. The frame faces from the
      // waist toward the breast, with the breast-to-head direction as up.
      if(m_RagDoll != null){
        m_RagDoll.Update();
        RigidBody.ControlPoint[] cpoint = m_RagDoll.GetControlPoint();
        Vector3 breast = (cpoint[2].Pos+cpoint[6].Pos)*0.5f;
        Vector3 head = (cpoint[1].Pos+cpoint[5].Pos)*0.5f;
        Vector3 waist = (cpoint[3].Pos+cpoint[7].Pos)*0.5f;
        Vector3 vec1 = head-breast;
        Vector3 vec2 = breast-waist;
        m_RagDollMatrix = Matrix.CreateWorld(new Vector3(0.0f, 0.0f, 0.0f), vec2, vec1);
        // In SetRagdoll's rest pose the breast midpoint is (0, 0.819, -0.414), so moving Down
        // 0.819 and Backward 0.414 steps back to the body origin that the skeleton expects.
        m_RagDollMatrix.Translation = breast+m_RagDollMatrix.Down*0.819f+m_RagDollMatrix.Backward*0.414f;

        CalcRagDollPos();
      }
    }

    // The camera moves halfway toward its ideal spot each Update. It is then pushed off walls and
    // kept 0.5 above the terrain. The target is rebuilt from the pre-adjustment view vector, so
    // the look direction survives the push.
    if(m_ControlType == ControlType.Player){
      Vector3 camtag, campos;
      GetCameraPos(out camtag, out campos);
      m_CamTag = (m_CamTag*0.5f) + (camtag*0.5f);
      m_CamPos = (m_CamPos*0.5f) + (campos*0.5f);
      Vector3 vdir = m_CamTag-m_CamPos;
      Vector3 new_pos;
      if(Map.CheckWall(m_CamPos, 0.5f, out new_pos)){
        m_CamPos = new_pos;
      }
      float cheight = Map.GetHeight(m_CamPos.X, m_CamPos.Z);
      if(m_CamPos.Y < cheight+0.5f)
        m_CamPos.Y = cheight+0.5f;
      m_CamTag = m_CamPos+vdir;
      DrawSystem.m_Camera[0].Set(m_CamPos, m_CamTag);
    }else{
      // Non-player instances snap the camera, because their m_CamPos is used only for aiming math.
      GetCameraPos(out m_CamTag, out m_CamPos);
    }

    if(m_DownParticleTimer > 0)
      m_DownParticleTimer--;
    if(m_Mode == Mode.Down || m_Mode == Mode.End)
      RagDollMotionControl();
    else
      MotionControl();

    // Runs every Update, even when no trail is emitted, so m_DashEffPos always holds last Update's
    // foot positions.
    EffDash();

    if(m_ControlType != ControlType.Network)
      FireControl();

    // While charging, energy rises 2 per Update and firing is blocked until it reaches max.
    // Otherwise it gains 1 per Update once the post-shot delay has run out. "full" plays when max
    // is reached.
    if(m_RWEnergyCharge){
      m_RWEnergy += 2;
      if(m_RWEnergy >= m_RWEnergyMax){
        m_RWEnergy = m_RWEnergyMax;
        m_RWEnergyCharge = false;
        GameSound.Play("full");
      }
    }else{
      if(m_RWAutoChargeTimer > 0){
        m_RWAutoChargeTimer--;
      }else{
        if(m_RWEnergy < m_RWEnergyMax){
          m_RWEnergy++;
          if(m_RWEnergy == m_RWEnergyMax)
            GameSound.Play("full");
        }
      }
    }

    if(m_DamageFlash > 0)
      m_DamageFlash--;
    if(m_NoDamageTimer > 0)
      m_NoDamageTimer--;

    // A network instance's fist timer comes from SetPosData, so it is not decremented here, but
    // its hit check still runs locally.
    if(m_FistDispTimer > 0){
      if(m_AttckExist)
        CheckAttack();
      if(m_ControlType != ControlType.Network)
        m_FistDispTimer--;
    }

    if(m_ControlType == ControlType.Player)
      GameSound.SetListener(m_CamPos, m_CamTag-m_CamPos);

    if(m_Mode != Mode.Attack && m_Mode != Mode.Down)
      CheckItem();

    // The +0.5 lifts the wave height above the stored value. A 16 radius decays to 14.4, then to
    // 12.96.
    Map.SetWave(m_PlayerIndex, m_Pos, m_WaterHeight+0.5f, m_WaterRadius);
    m_WaterHeight -= m_WaterHeight*0.1f;
    m_WaterRadius -= m_WaterRadius*0.1f;

    // Eases 10% of the remaining gap toward 1 while powered, then back toward 0. A network
    // instance's timer is held by SetPosData's bit rather than counted down.
    if(m_PowerUpTimer > 0){
      if(m_ControlType != ControlType.Network)
        m_PowerUpTimer--;
      m_PowerUpValue += (1.0f-m_PowerUpValue)*0.1f;
    }else{
      m_PowerUpValue -= m_PowerUpValue*0.1f;
    }
  }

  /// <summary>
  /// Draws the body and its shadow pass, the left-arm weapon, the fist and the carried Hornet. The
  /// +PI yaw matches the parent matrix in MotionControl. At full power-up v2 becomes 0 and v3
  /// becomes 10.
  /// </summary>
  public void Render(){
    Matrix matrix;

    matrix = Matrix.CreateRotationY(m_Dir+GameMath.PI);
    matrix.Translation = m_Pos;

    float v2 = 1.0f-m_PowerUpValue;
    float v3 = 1.0f+m_PowerUpValue*9.0f;

    // Odd invulnerability counts skip the body and the arm weapon, making the mech blink.
    if((m_NoDamageTimer&1) == 0){
      float flash = (float)(m_DamageFlash)/20.0f;
      
      DrawSystem.DrawModel((int)Game1.ModelID.Robo00, DrawSystem.ShaderPass.Motion, matrix, (int)Map.GetEnvTexID(), m_TextureID, null, null, -1.0f, new Vector4(1.6f, v2, v3, flash), m_Posture.GetMatrixList());
      DrawSystem.DrawModel((int)Game1.ModelID.Robo00, DrawSystem.ShaderPass.MotionShadow, matrix, (int)Map.GetEnvTexID(), m_TextureID, null, null, -1.0f, new Vector4(1.0f, 1.0f, 1.0f, 0.0f), m_Posture.GetMatrixList());

      // The arm weapon is attached to the Arm_l bone matrix; the Tomahawk model is drawn only
      // while Tomahawk is held, otherwise the default one.
      matrix = m_Posture.GetMatrix((int)JointID.Arm_l);
      if(m_LWeapon == LWeaponType.Tomahawk){
        DrawSystem.DrawModel((int)Game1.ModelID.LWeapon01, DrawSystem.ShaderPass.MotionParts, matrix, (int)Map.GetEnvTexID(), m_TextureID, null, null, 1.0f, new Vector4(1.6f, v2, v3, flash));
        DrawSystem.DrawModel((int)Game1.ModelID.LWeapon01, DrawSystem.ShaderPass.MotionPartsShadow, matrix, 0, 0, null, null, 1.0f);
      }else{
        DrawSystem.DrawModel((int)Game1.ModelID.LWeapon00, DrawSystem.ShaderPass.MotionParts, matrix, (int)Map.GetEnvTexID(), m_TextureID, null, null, 1.0f, new Vector4(1.6f, v2, v3, flash));
        DrawSystem.DrawModel((int)Game1.ModelID.LWeapon00, DrawSystem.ShaderPass.MotionPartsShadow, matrix, 0, 0, null, null, 1.0f);
      }
    }

    // The fist is placed at the same right-arm muzzle offset used by FireControl and CheckAttack,
    // and spun about Z by 0.15 rad per remaining tick.
    if(m_FistDispTimer > 0){
      Matrix rot = Matrix.CreateRotationZ((float)(m_FistDispTimer)*0.15f);
      Matrix mshield = m_Posture.GetMatrix((int)JointID.Arm_r);
      mshield.Translation += (mshield.Up*0.065f)+(mshield.Backward*0.8175f);
      mshield = rot*mshield;
      DrawSystem.DrawModel((int)Game1.ModelID.Fist, DrawSystem.ShaderPass.Barrier, mshield, 0, 0, null, null, 1.0f, new Vector4((float)(m_FistDispTimer), 1.0f, 1.0f, 0.0f));
    }

    // The carried Hornet is drawn at the breast with the same placement WeaponHornet uses when it
    // launches one.
    if(m_LWeapon == LWeaponType.Hornet && m_LWeaponCount > 0){
      Matrix mH = m_Posture.GetMatrix((int)JointID.Breast);
      Matrix mnew = Matrix.CreateWorld(new Vector3(0.0f, 0.0f, 0.0f), mH.Backward, mH.Down);
      mnew.Translation = mH.Translation + (mH.Backward*0.3421f) + (mH.Down*0.65f);
      DrawSystem.DrawModel((int)Game1.ModelID.Hornet, DrawSystem.ShaderPass.MotionParts, mnew, (int)Map.GetEnvTexID(), m_TextureID, null, null, 1.0f, new Vector4(1.6f, v2, v3, 0.0f));
    }
  }

  public void Quit(){
  }

  public Vector3 GetPos(){
    return(m_Pos);
  }

  public void SetPos(Vector3 pos){
    m_Pos = pos;
  }

  /// <summary>
  /// Matches the sphere center CheckDamage tests against.
  /// </summary>
  public Vector3 GetHitPos(){
    Vector3 temp = m_Pos;
    temp.Y += 1.0f;
    return(temp);
  }

  public void SetHit(){
    Battle.m_HUD.SetHit();
  }

  public int GetTargetIndex(){
    return(m_TargetIndex);
  }

  public void SetTargetIndex(int idx){
    m_TargetIndex = idx;
  }

  public Vector3 GetTargetPos(){
    return(m_TargetPos);
  }

  public float GetDir(){
    return(m_Dir);
  }

  public int GetMotionID(){
    return(m_MotionID);
  }

  public float GetMotionFrame(){
    return(m_Frame);
  }

  public float GetBodyRotate(){
    return(m_BodyRotate);
  }

  public int GetMotionLerpTimer(){
    return(m_MotionLerpTimer);
  }

  public int GetShotTimer(){
    return(m_ShotTimer);
  }

  /// <summary>
  /// Applies remote state to a Network instance. A motid of -1 means the remote mech is downed.
  /// Landing, dash and jump effects fire only when the motion changes, so a repeated packet does
  /// not replay them.
  /// </summary>
  public void SetPosData(Vector3 pos, float dir, int motid, float frame, int life, float bodyrot, int motlerp, int shot, int fist, int power){
    if(motid == (int)Game1.MotionID.Robo00Run){
      m_WaterHeight = 0.25f;
      m_WaterRadius = 8.0f;
    }else if(motid == (int)Game1.MotionID.Robo00Dash){
      m_WaterHeight = 0.5f;
      m_WaterRadius = 16.0f;
    }else if(motid == (int)Game1.MotionID.Robo00Brake){
      m_WaterHeight = 0.5f;
      m_WaterRadius = 16.0f;
      EffBrake(pos);
    }

    // Water settings are keyed on the motion alone; they are set before the effects for the motion
    // change.
    if(motid != -1){
      if(motid != m_MotionID){
        if(motid == (int)Game1.MotionID.Robo00Land){
          Map.LandingEffect(pos);
          GameSound.Play("land", pos);
        }else if(motid == (int)Game1.MotionID.Robo00Dash){
          GameEffect.PlayerDash(pos);
          GameSound.Play("dash", pos);
        }else if(motid == (int)Game1.MotionID.Robo00Jump){
          m_WaterHeight = 0.5f;
          m_WaterRadius = 32.0f;
          GameSound.Play("jump", pos);
        }
      }
    }

    // Coming back from down mirrors ModeDown's switch to Stand: drop the ragdoll, store the pose
    // for a 5-step blend, and grant 45 ticks of invulnerability.
    if(motid != -1){
      if(IsDown()){
        m_RagDoll = null;
        m_Mode = Mode.Wait;
        motlerp = 5;
        m_Posture.StoreMatrix();
        m_NoDamageTimer = 45;
      }
      m_Pos = pos;
      m_Dir = dir;
      m_MotionID = motid;
    }else{
      // The first downed packet builds a ragdoll with zero speed. Every downed packet then shifts
      // the ragdoll by the gap between the received position and its core centroid, so the local
      // simulation follows the remote one.
      if(!IsDown()){
        SetRagdoll(Vector3.Zero);
        m_Mode = Mode.Down;
      }
      Vector3 orgpos = GetRagdollPos();
      Vector3 diff = pos-orgpos;
      m_RagDoll.AddVector(0, 8, diff);
      m_Pos = pos;
      m_Dir = dir;
    }
    m_Frame = frame;
    m_Life = life;
    m_BodyRotate = bodyrot;
    m_MotionLerpTimer = motlerp;
    m_ShotTimer = shot;
    // A rising fist timer arms m_AttckExist, so CheckAttack tests hits for the remote punch.
    if(m_FistDispTimer == 0 && fist != 0)
      m_AttckExist = true;
    m_FistDispTimer = fist;

    // Bit 0 keeps the power-up timer at 1 while the remote mech is powered. Bit 1 signals a hit,
    // which raises the HUD marker and a 10-tick flash.
    m_PowerUpTimer = power&1;
    if((power&2) != 0){
      Battle.m_HUD.SetHit();
      m_DamageFlash = 10;
    }
  }

  public float GetLifeRatio(){
    return((float)(m_Life)/(float)(m_LifeMax));
  }

  public int GetLife(){
    return(m_Life);
  }

  public int GetLifeMax(){
    return(m_LifeMax);
  }
 
  public bool IsRWCharge(){
    return(m_RWEnergyCharge);
  }

  public float GetRWEnergyRatio(){
    return((float)(m_RWEnergy)/(float)(m_RWEnergyMax));
  }

  public int GetDeadTime(){
    return(m_DeadTime);
  }

  public void SetDeadTime(int time){
    m_DeadTime = time;
  }

  /// <summary>
  /// Tests the segment pos0→pos1 against a sphere of radius 0.5+radius centered 1 above the feet.
  /// It returns true on contact even for Network instances, but only locally simulated mechs lose
  /// life or fall. With blowpow 0 while in the jump motion, the mech is knocked down with power
  /// 0.3.
  /// </summary>
  public bool CheckDamage(Vector3 pos0, Vector3 pos1, float radius, int dmg, float blowpow, out Vector3 hitpos){
    // Invulnerable or already downed mechs report no hit, and hitpos is just pos0.
    if(m_NoDamageTimer > 0 || m_Mode == Mode.Down || m_Mode == Mode.End){
      hitpos = pos0;
      return(false);
    }

    Vector3 ppos = m_Pos;
    ppos.Y += 1.0f;
    if(GameMath.CheckLineVsSphere(pos0, pos1, ppos, 0.5f+radius, out hitpos)){
      if(m_ControlType != ControlType.Network){
        m_Damaged = true;
        m_Life -= dmg;
        if(m_Life < 0)
          m_Life = 0;
        if(m_Life == 0){
          // Death records the battle time, drops the target and knocks the mech down with power
          // 0.4.
          m_DeadTime = Battle.GetBattleTimer();
          m_TargetIndex = -1;
          Down(pos0, 0.4f);
        }else if(blowpow > 0.0f || IsJumpMode()){
          Down(pos0, Math.Max(blowpow, 0.3f));
        }else{
          m_DamageFlash = 10;
          if(m_ControlType == ControlType.Player){
            GameSound.Play("damage");
            Input.SetRumbleL(10, 0.5f);
          }
        }
      }
      return(true);
    }

    hitpos = pos0;
    return(false);
  }

  public LWeaponType GetLWeaponType(){
    return(m_LWeapon);
  }

  public int GetLWeaponCount(){
    return(m_LWeaponCount);
  }

  public OffsetType GetOffsetType(){
    return(m_FireOffset);
  }

  /// <summary>
  /// Tests the motion id rather than the mode, so it also works for Network instances whose mode is
  /// not simulated.
  /// </summary>
  public bool IsJumpMode(){
    if(m_MotionID == (int)Game1.MotionID.Robo00Jump)
      return(true);
    else
      return(false);
  }

  public int GetFistDispTimer(){
    return(m_FistDispTimer);
  }

  public void SetFistDispTimer(int time){
    m_FistDispTimer = time;
  }

  public int GetPowerUpTimer(){
    return(m_PowerUpTimer);
  }

  public void SetPowerUpTimer(int time){
    m_PowerUpTimer = time;
  }

  /// <summary>
  /// Average of the 8 core control points; Vector3.Zero when there is no ragdoll.
  /// </summary>
  public Vector3 GetRagdollPos(){
    if(m_RagDoll != null){
      RigidBody.ControlPoint[] cpoint = m_RagDoll.GetControlPoint();
      Vector3 cpos = cpoint[0].Pos+cpoint[1].Pos+cpoint[2].Pos+cpoint[3].Pos+cpoint[4].Pos+cpoint[5].Pos+cpoint[6].Pos+cpoint[7].Pos;
      cpos *= 0.125f;
      return(cpos);
    }else{
      return(Vector3.Zero);
    }
  }

  /// <summary>
  /// Requires an existing ragdoll; shifts only the 8 core points.
  /// </summary>
  public void AddRagdollPos(Vector3 vec){
    for(int i = 0; i < 8; i++)
      m_RagDoll.AddPos(i, vec);
  }

  public bool IsDown(){
    if(m_Mode == Mode.Down || m_Mode == Mode.End)
      return(true);
    return(false);
  }

  /// <summary>
  /// Player-only targeting and camera aim. A target that no longer exists is dropped. A new one is
  /// picked when lock-on is pressed with more than one active target, or when targets are active
  /// and there is none or the current one is disabled.
  /// </summary>
  void CameraControl(){
    m_FireOffset = OffsetType.None;

    if(m_TargetIndex != -1 && !Battle.IsTargetExist(m_TargetIndex))
      m_TargetIndex = -1;
    else if((m_BtnLockOn && Battle.NumActiveTarget() > 1)
    || (Battle.IsTargetActive() && (m_TargetIndex == -1 || !Battle.IsTargetEnable(m_TargetIndex)))){
      bool seted = false;
      if(Battle.IsVSMode()){
        m_TargetIndex = (m_PlayerIndex+1)%2;
        seted = true;
      }else{
        // Cycles from the index after the current one and wraps around. With 4 targets and current
        // 2, the checks go 3, 0, 1, 2, 3. From -1 the cycle starts at 0. The extra pass lets the
        // current target be picked again.
        for(int i = 0; i <= Battle.GetNumTarget(); i++){
          int idx = (i+m_TargetIndex+1)%Battle.GetNumTarget();
          if(Battle.IsTargetExist(idx)){
            m_TargetIndex = idx;
            seted = true;
            break;
          }
        }
      }
      if(!seted){
        m_TargetIndex = -1;
      }else{
        GameSound.Play("lockon");
      }
    }

    // The yaw follows the XNA forward (-Z) convention, so yaw 0 looks along -Z. The camera pitches
    // only half the elevation to the target. The weapon pitch is measured from the mech's feet
    // with the target raised by 1.5.
    if(Battle.GetTargetPos(m_TargetIndex, out m_TargetPos)){
      float dirx = m_TargetPos.X-m_CamPos.X;
      float diry = m_TargetPos.Y-m_CamPos.Y;
      float dirz = m_TargetPos.Z-m_CamPos.Z;
      float dir = (float)(Math.Atan2(-dirx, -dirz));
      m_CamDir = GameMath.CloseAngle(m_CamDir, dir, 0.1f);
      
      float hlen = (float)(Math.Sqrt(dirx*dirx+dirz*dirz));
      float cpitch = (float)(Math.Atan2(diry, hlen));
      m_CamPitch = GameMath.CloseAngle2(m_CamPitch, cpitch*0.5f, 0.1f);

      dirx = m_TargetPos.X-m_Pos.X;
      diry = m_TargetPos.Y-m_Pos.Y+1.5f;
      dirz = m_TargetPos.Z-m_Pos.Z;
      hlen = (float)(Math.Sqrt(dirx*dirx+dirz*dirz));
      cpitch = (float)(Math.Atan2(diry, hlen));
      m_WeaponPitch = GameMath.CloseAngle2(m_WeaponPitch, cpitch, 0.25f);

      // In VS, a hard right-stick flick left or right picks the offset bullet variant for the next
      // shots.
      if(Battle.IsVSMode()){
        if(m_RStick.X < -0.5f)
          m_FireOffset = OffsetType.Left;
        if(m_RStick.X > 0.5f)
          m_FireOffset = OffsetType.Right;
      }
    }else{
      // Manual camera: full stick turns 0.1 rad per Update. Yaw is wrapped into [0, 2π) and pitch
      // is clamped to ±π/4. The arm is left level.
      m_CamDir -= m_RStick.X*0.1f;
      if(m_CamDir < 0.0f)
        m_CamDir += GameMath.PI*2.0f;
      if(m_CamDir >= GameMath.PI*2.0f)
        m_CamDir -= GameMath.PI*2.0f;
      m_CamPitch += (m_RStick.Y*0.04f);
      if(m_CamPitch > GameMath.PI*0.25f)
        m_CamPitch = GameMath.PI*0.25f;
      if(m_CamPitch < -GameMath.PI*0.25f)
        m_CamPitch = -GameMath.PI*0.25f;

      m_WeaponPitch = 0.0f;
    }
  }

  /// <summary>
  /// Ramps the shot timer only in Wait, Run and Jump. In the air it also requires at least 40
  /// energy and an unused jump shot. On release, the hold timer must run out before the ramp goes
  /// down. Any other mode resets both timers.
  /// </summary>
  void ShotControl(){
    if(m_Mode == Mode.Wait || m_Mode == Mode.Run || m_Mode == Mode.Jump){
      if(m_BtnRWNow && !m_RWEnergyCharge && (m_Mode != Mode.Jump || (m_RWEnergy >= m_RWEnergyCost2 && m_JumpShotEnable))){
        if(m_ShotTimer < m_ShotTimerMax){
          m_ShotTimer++;
        }
      }else{
        if(m_ShotHoldTimer > 0){
          m_ShotHoldTimer--;
        }else if(m_ShotTimer > 0){
          m_ShotTimer--;
        }
      }
    }else{
      m_ShotTimer = 0;
      m_ShotHoldTimer = 0;
    }
  }

  /// <summary>
  /// Probes 1 unit above the feet: enemies with radius 1, then objects with radius 1.5, starting
  /// from the position the first push produced. Jump mode keeps its own height, because ModeJump
  /// decides landing.
  /// </summary>
  void ColiControl(){
      Vector3 ppos = m_Pos;
      ppos.Y += 1.0f;
      Vector3 cpos;
      if(Battle.CheckEnemyColi(m_PlayerIndex, ppos, 1.0f, out cpos)){
        ppos = cpos;
        cpos.Y -= 1.0f;
        m_Pos = cpos;
      }

      if(Map.CheckObjectColi(ppos, 1.5f, out cpos)){
        ppos = cpos;
        cpos.Y -= 1.0f;
        m_Pos = cpos;
      }

      if(m_Mode != Mode.Jump)
        m_Pos.Y = Map.GetHeight(m_Pos.X, m_Pos.Z);
      m_CamHeight = m_Pos.Y;
  }

  /// <summary>
  /// Same pushes applied to the ragdoll centroid, radius 1 for both. Enemy collision stops once
  /// life is zero. The correction is moved onto the ragdoll points so the body and m_Pos stay
  /// together.
  /// </summary>
  void RagDollColiControl(){
    RigidBody.ControlPoint[] cpoint = m_RagDoll.GetControlPoint();
    Vector3 waist = cpoint[0].Pos+cpoint[1].Pos+cpoint[2].Pos+cpoint[3].Pos+cpoint[4].Pos+cpoint[5].Pos+cpoint[6].Pos+cpoint[7].Pos;
    waist *= 0.125f;
    Vector3 orgpos = waist;

    Vector3 cpos;
    if(m_Life > 0 && Battle.CheckEnemyColi(m_PlayerIndex, waist, 1.0f, out cpos)){
      waist = cpos;
    }

    Vector3 ppos;
    if(Map.CheckObjectColi(waist, 1.0f, out ppos)){
      waist = ppos;
    }

    Vector3 diff = waist-orgpos;
    m_RagDoll.AddVector(0, 8, diff);
    m_Pos = waist;
    m_Pos.Y = Map.GetHeight(m_Pos.X, m_Pos.Z);
    m_CamHeight = Math.Max(waist.Y-1.0f, m_Pos.Y);
  }

  /// <summary>
  /// Local instances advance 2 frames per Update and wrap or clamp at the motion length. The blend
  /// weight climbs 0.2 per Update after a reset to 0. Transitions that set m_MotionTimer to max
  /// skip the blend.
  /// </summary>
  void MotionControl(){
    if(m_ControlType != ControlType.Network){
      m_Frame += 2.0f;
      if(m_Frame >= Game1.m_MotionData[m_MotionID].Length){
        if(m_MotionLoop){
          m_Frame -= Game1.m_MotionData[m_MotionID].Length;
        }else{
          m_Frame = Game1.m_MotionData[m_MotionID].Length;
        }
      }
    }

    Matrix parent = Matrix.CreateRotationY(m_Dir+GameMath.PI);
    parent.Translation = m_Pos;

    if(m_MotionTimer < m_MotionTimerMax)
      m_MotionTimer++;
    m_Posture.CalcMotionBlend(m_Frame, Game1.m_MotionData[m_MotionID], (float)(m_MotionTimer)/(float)(m_MotionTimerMax));

    // Overlays the shot pose on the right-arm hierarchy weighted by the ramp, for example 3/5 =
    // 0.6. The arm is then pitched by m_WeaponPitch, minus the waist tilt read from its Up.Z, so
    // waist sway does not move the aim.
    if(m_ShotTimer > 0){
      m_Posture.CalcMotionBlendHierarchy((int)JointID.Shoulder_r, 0.0f, Game1.m_MotionData[(int)Game1.MotionID.Robo00Shot], (float)(m_ShotTimer)/(float)(m_ShotTimerMax));

      Matrix invc = m_Posture.GetMotMatrix((int)JointID.Waist);
      float rotc = -(float)(Math.Asin(invc.Up.Z));
      Matrix matrix = Matrix.CreateRotationZ(m_WeaponPitch+rotc)*m_Posture.GetMotMatrix((int)JointID.Shoulder_r);
      m_Posture.SetMotMatrix((int)JointID.Shoulder_r, matrix);
    }

    // Measures the chest's horizontal facing from its world Up axis, using the same atan2
    // convention as the yaw, then twists the breast by the difference so the chest faces
    // m_BodyRotate.
    if(m_ShotTimer > 0){
      Matrix mtmp = m_Posture.CalcMatrixSingle((int)JointID.Waist, parent);
      mtmp = m_Posture.CalcMatrixSingle((int)JointID.Breast, mtmp);
      Vector3 vec = mtmp.Up;
      vec.Y = 0.0f;
      vec.Normalize();
      float dir = (float)(Math.Atan2(-vec.X, -vec.Z));
      float diff = GameMath.DiffAngle(dir, m_BodyRotate);
      
      Matrix rot = Matrix.CreateRotationZ(diff)*m_Posture.GetMotMatrix((int)JointID.Breast);
      m_Posture.SetMotMatrix((int)JointID.Breast, rot);
    }

    m_Posture.CalcMatrix((int)JointID.Waist, parent);

    // Blends toward the pose stored by StoreMatrix; the rate falls from 1.0 as ModeStand counts
    // the timer down.
    if(m_MotionLerpTimer > 0){
      float rate = m_MotionLerpTimer/5.0f;
      m_Posture.BlendOldMatrix(rate);
    }
  }

  /// <summary>
  /// Lays the frame-0 pose onto the ragdoll frame, then re-aims each limb bone along its
  /// control-point pair: 9→13→14 and 10→15→16 for the arms, 11→17→18 and 12→19→20 for the legs.
  /// </summary>
  void RagDollMotionControl(){
    m_Posture.CalcMotion(0.0f, Game1.m_MotionData[m_MotionID]);
    m_Posture.CalcMatrix((int)JointID.Waist, m_RagDollMatrix);

    RigidBody.ControlPoint[] cpoint = m_RagDoll.GetControlPoint();

    RagDollMotionSub(cpoint[9].Pos, cpoint[13].Pos, (int)JointID.Arm_up_l, (int)JointID.Arm_up2_l);
    RagDollMotionSub(cpoint[13].Pos, cpoint[14].Pos, (int)JointID.Arm_l, -1);

    RagDollMotionSub(cpoint[10].Pos, cpoint[15].Pos, (int)JointID.Arm_up_r, (int)JointID.Arm_up2_r);
    RagDollMotionSub(cpoint[15].Pos, cpoint[16].Pos, (int)JointID.Arm_r, -1);

    RagDollMotionSub(cpoint[11].Pos, cpoint[17].Pos, (int)JointID.Leg_l, (int)JointID.Foot_l);
    RagDollMotionSub(cpoint[17].Pos, cpoint[18].Pos, (int)JointID.Foot_l, (int)JointID.Toe_l);

    RagDollMotionSub(cpoint[12].Pos, cpoint[19].Pos, (int)JointID.Leg_r, (int)JointID.Foot_r);
    RagDollMotionSub(cpoint[19].Pos, cpoint[20].Pos, (int)JointID.Foot_r, (int)JointID.Toe_r);

    // The particle scale fades with the timer: 30 gives (30+10)/40 = 1.0 and 1 gives 0.275.
    // Particles come from limb points 9 through 20.
    if(m_DownParticleTimer > 0){
      float per = (float)(m_DownParticleTimer+10)/40.0f;
      for(int i = 9; i < 21; i++)
        GameEffect.EmitParticle(Game1.GetRandomInt(10, 20), cpoint[i].Pos, new Vector3(Game1.GetRandom(-0.05f, 0.05f), Game1.GetRandom(0.0f, 0.1f), Game1.GetRandom(-0.05f, 0.05f)), new Vector3(0.0f, -0.02f, 0.0f), new Vector3(0.3f, 0.1f, 0.05f), new Vector3(0.0f, 0.0f, 0.0f), 256*per, 64*per, true);
    }
  }

  /// <summary>
  /// Turns the bone so its Backward axis runs from root toward pos, keeping its current Up as the
  /// hint and its translation. It then recomputes the child from the new matrix when childidx is
  /// not negative.
  /// </summary>
  void RagDollMotionSub(Vector3 root, Vector3 pos, int boneidx, int childidx){
    Vector3 vec = root-pos;
    Matrix matrix = m_Posture.GetMatrix(boneidx);
    Matrix newmat = Matrix.CreateWorld(new Vector3(0.0f, 0.0f, 0.0f), vec, matrix.Up);
    newmat.Translation = matrix.Translation;
    m_Posture.SetMatrix(boneidx, newmat);
    if(childidx >= 0)
      m_Posture.CalcMatrix(childidx, newmat);
  }

  /// <summary>
  /// The power-up selects the "2" variant. Left and right variants exist only in VS mode.
  /// </summary>
  BulletManager.BulletType GetBulletType(){
    if(Battle.IsVSMode()){
      if(m_PowerUpTimer > 0){
        if(m_FireOffset == OffsetType.Left)
          return(BulletManager.BulletType.VSValcanL2);
        else if(m_FireOffset == OffsetType.Right)
          return(BulletManager.BulletType.VSValcanR2);
        else
          return(BulletManager.BulletType.Valcan2);
      }else{
        if(m_FireOffset == OffsetType.Left)
          return(BulletManager.BulletType.VSValcanL);
        else if(m_FireOffset == OffsetType.Right)
          return(BulletManager.BulletType.VSValcanR);
        else
          return(BulletManager.BulletType.Valcan);
      }
    }else{
      if(m_PowerUpTimer > 0)
        return(BulletManager.BulletType.Valcan2);
      else
        return(BulletManager.BulletType.Valcan);
    }
  }

  /// <summary>
  /// Fires only at full ramp. After a shot the interval is 3, and it counts down only on Updates
  /// that cannot fire, so at most one shot happens every 4 Updates. The condition on the next line
  /// reads as (enough for a jump shot and one still allowed) or not jumping.
  /// </summary>
  void FireControl(){
    if(m_ShotTimer == m_ShotTimerMax){
      if(m_ShotInterval == 0 && !m_RWEnergyCharge && m_RWEnergy >= m_RWEnergyCost){
        if(m_RWEnergy >= m_RWEnergyCost2 && m_JumpShotEnable || m_Mode != Mode.Jump){
          if(m_Mode == Mode.Jump){
            if(Battle.IsVSMode())
              JumpShotFire2();
            else
              JumpShotFire();
            m_RWEnergy -= m_RWEnergyCost2;
            m_JumpShotEnable = false;
          }else{
            Matrix mcoc = m_Posture.GetMatrix((int)JointID.Arm_r);
            mcoc.Translation += (mcoc.Up*0.065f)+(mcoc.Backward*0.8175f);

            Vector3 vec;
            // With a target the shot aims straight at it; otherwise it follows the arm's Backward
            // axis.
            if(m_TargetIndex != -1){
              vec = m_TargetPos-mcoc.Translation;
              vec.Normalize();
            }else{
              vec = mcoc.Backward;
            }
            BulletManager.BulletType btype = GetBulletType();
            BulletManager.Fire(btype, m_PlayerIndex, mcoc.Translation, vec, 1.5f, m_TargetIndex);
            if(Battle.IsNetworkMode()){
              Battle.SendFireData((int)btype, mcoc.Translation, Vector3.Zero, vec, m_TargetIndex);
            }

            m_RWEnergy -= m_RWEnergyCost;
            GameSound.Play("right_fire", mcoc.Translation);
            if(m_ControlType == ControlType.Player)
              Input.SetRumbleR(3, 0.3f);
          }
          // Leftover energy below one shot's cost is dropped to 0 and a full recharge begins. For
          // example, 8 minus 5 leaves 3, which becomes 0.
          if(m_RWEnergy < m_RWEnergyCost){
            m_RWEnergy = 0;
            m_RWEnergyCharge = true;
          }
          m_RWAutoChargeTimer = m_RWAutoChargeTimerMax;
          m_ShotInterval = m_ShotIntervalMax;
        }
      }else{
        if(m_ShotInterval > 0)
          m_ShotInterval--;
      }
    }
  }

  /// <summary>
  /// Input priority is move, then dash, then jump, then left weapon. While shooting at a target,
  /// the mech turns toward the camera yaw, easing during the ramp and snapping at full ramp.
  /// </summary>
  void ModeWait(){
    m_MotionID = (int)Game1.MotionID.Robo00Default;
    m_MotionLoop = true;

    if(m_ShotTimer != 0 && m_TargetIndex != -1){
      if(m_ShotTimer < m_ShotTimerMax){
        m_Dir = GameMath.CloseAngle(m_Dir, m_CamDir, 0.4f);
      }else{
        m_Dir = m_CamDir;
      }
    }

    if(m_LStick.LengthSquared() > 0.1f){
      m_Mode = Mode.Run;
      m_Frame = 0.0f;
      m_MotionTimer = 0;
    }else if(m_BtnDash){
      // A dash from the ground re-arms the one extra dash allowed inside ModeDash.
      m_DoubleDashEnable = true;
      Dash();
    }else if(m_BtnJump){
      Jump();
    }else if(m_BtnLW){
      if(m_LWeaponCount > 0){
        if(m_LWeapon == LWeaponType.Mine){
          WeaponMine();
          m_LWeaponCount--;
        }else{
          m_WaterHeight = 0.25f;
          m_WaterRadius = 8.0f;
          m_Mode = Mode.Weapon;
          m_ModeTimer = 0;
          m_Frame = 0.0f;
          m_MotionTimer = 0;
          if(m_ControlType == ControlType.Player)
            Input.SetRumbleR(8, 0.7f);
        }
      }
    }
  }

  /// <summary>
  /// The stick angle is relative to the camera yaw. Straight up gives atan2(0, 1) = 0, so the mech
  /// runs along the camera yaw. The step is 0.2 per Update, or 0.3 with power-up, and power-up also
  /// adds a frame so the run animation plays at 3 frames per Update.
  /// </summary>
  void ModeRun(){
    m_MotionID = (int)Game1.MotionID.Robo00Run;
    m_MotionLoop = true;
    m_WaterHeight = 0.25f;
    m_WaterRadius = 8.0f;

    if(m_LStick.LengthSquared() > 0.1f){
      float dir = (float)(Math.Atan2(-m_LStick.X, m_LStick.Y))+m_CamDir;
      m_Dir = GameMath.CloseAngle(m_Dir, dir, 0.4f);
      Matrix rot = Matrix.CreateRotationY(dir);

      if(m_PowerUpTimer > 0){
        m_Pos += (rot.Forward*0.3f);
        m_Frame++;
      }else{
        m_Pos += (rot.Forward*0.2f);
      }
      if(m_BtnDash){
        m_DoubleDashEnable = true;
        Dash();
      }else if(m_BtnJump){
        Jump();
      }else if(m_BtnLW){
        if(m_LWeaponCount > 0){
          if(m_LWeapon == LWeaponType.Mine){
            WeaponMine();
            m_LWeaponCount--;
          }else{
            m_Mode = Mode.Weapon;
            m_ModeTimer = 0;
            m_Frame = 0.0f;
            m_MotionTimer = 0;
            if(m_ControlType == ControlType.Player)
              Input.SetRumbleR(8, 0.7f);
          }
        }
      }
    }else{
      // Stopping while shooting skips the blend and, with a target, faces the camera, so the aim
      // does not swing back.
      m_Mode = Mode.Wait;
      m_Frame = 0.0f;
      if(m_ShotTimer != 0){
        m_MotionTimer = m_MotionTimerMax;
        if(m_TargetIndex != -1)
          m_Dir = m_CamDir;
      }else{
        m_MotionTimer = 0;
      }
    }
  }

  /// <summary>
  /// Starts at 0.7 up and loses 0.03 per Update. On flat ground the rise totals about 8.5 over 24
  /// Updates. Air steering is 0.15 per Update. Landing happens when the feet reach or pass the
  /// terrain height.
  /// </summary>
  void ModeJump(){
    m_MotionID = (int)Game1.MotionID.Robo00Jump;
    m_MotionLoop = false;
    m_WaterHeight = 0.0f;
    m_WaterRadius = 0.0f;

    if(m_ShotTimer != 0){
      if(m_ShotTimer < m_ShotTimerMax){
        m_Dir = GameMath.CloseAngle(m_Dir, m_CamDir, 0.4f);
      }else{
        m_Dir = m_CamDir;
      }
    }

    if(m_LStick.LengthSquared() > 0.1f){
      float dir = (float)(Math.Atan2(-m_LStick.X, m_LStick.Y))+m_CamDir;
      Matrix rot = Matrix.CreateRotationY(dir);
      m_Pos += (rot.Forward*0.15f);
    }

    m_Pos.Y += m_JumpSpeed;
    m_JumpSpeed -= 0.03f;

    float dheight = Map.GetHeight(m_Pos.X, m_Pos.Z);
    if(m_Pos.Y <= dheight){
      m_Pos.Y = dheight;
      Map.LandingEffect(m_Pos);
      m_WaterHeight = 0.5f;
      m_WaterRadius = 24.0f;
      m_Mode = Mode.Land;
      m_ModeTimer = 0;
      m_Frame = 0.0f;
      m_MotionTimer = m_MotionTimerMax;
      Landing();
    }
  }

  /// <summary>
  /// With the post-increment compare, the mech returns to Wait on the 7th Update in Land.
  /// </summary>
  void ModeLand(){
    m_MotionID = (int)Game1.MotionID.Robo00Land;
    m_MotionLoop = false;

    if(m_ModeTimer++ > 5){
      m_Mode = Mode.Wait;
      m_Frame = 0.0f;
      m_MotionTimer = 0;
    }
  }

  /// <summary>
  /// Moves by m_DashSpeed for 17 Updates, then brakes with 75% of the speed. During the dash, one
  /// more dash may be chained, re-aimed by the stick. A right-trigger press becomes a melee attack
  /// if the dash was aimed at the target, or a dash shot if 40 energy is available.
  /// </summary>
  void ModeDash(){
    m_MotionID = (int)Game1.MotionID.Robo00Dash;
    m_MotionLoop = false;
    m_WaterHeight = 0.5f;
    m_WaterRadius = 16.0f;

    m_Pos += m_DashSpeed;

    if(m_ModeTimer++ > 15){
      m_Mode = Mode.Brake;
      m_ModeTimer = 0;
      m_Frame = 0.0f;
      m_MotionTimer = 0;
      m_DashSpeed *= 0.75f;
    }else{
      bool attack = false;
      if(m_TargetIndex != -1 && m_EnableAttack){
        attack = true;
        if(m_ControlType == ControlType.Player)
          DrawSystem.m_DashEffect = true;
      }

      if(m_BtnDash && m_DoubleDashEnable){
        if(m_LStick.LengthSquared() > 0.1f){
          m_Dir = (float)(Math.Atan2(-m_LStick.X, m_LStick.Y))+m_CamDir;
        }
        m_DoubleDashEnable = false;
        Dash();
      }else if(m_BtnJump){
        Jump();
      }else if(m_BtnRWOn){
        if(attack || (!m_RWEnergyCharge && m_RWEnergy >= m_RWEnergyCost2)){
          if(attack){
            m_Mode = Mode.Attack;
            // The lunge keeps the dash speed, 0.8 without power-up, scaled by 1.5 in VS to 1.2.
            m_AttackSpeed = m_DashSpeed.Length();
            if(Battle.IsVSMode())
              m_AttackSpeed *= 1.5f;
            if(m_ControlType == ControlType.Player)
              Input.SetRumbleR(20, 1.0f);
          }else{
            m_Mode = Mode.DashShot;
          }
          m_ModeTimer = 0;
          m_Frame = 0.0f;
          m_MotionTimer = 0;
        }
      }
    }
  }

  /// <summary>
  /// Speed falls 10% per Update. Starting from 0.6 after a dash, it goes 0.54, then 0.486. The mech
  /// returns to Wait on the 12th Update. Dust is emitted at the next position.
  /// </summary>
  void ModeBrake(){
    m_MotionID = (int)Game1.MotionID.Robo00Brake;
    m_MotionLoop = false;
    m_WaterHeight = 0.5f;
    m_WaterRadius = 16.0f;

    m_DashSpeed *= 0.9f;
    m_Pos += m_DashSpeed;
    if(m_ModeTimer++ > 10){
      m_Mode = Mode.Wait;
      m_Frame = 0.0f;
      m_MotionTimer = 0;
    }

    EffBrake(m_Pos+m_DashSpeed);
  }

  /// <summary>
  /// Slides while decaying 7% per Update and fires once at tick 10 for 40 energy. In VS the shot is
  /// two missiles at 45° upward. The mode ends after 27 Updates.
  /// </summary>
  void ModeDashShot(){
    if(Battle.IsVSMode())
      m_MotionID = (int)Game1.MotionID.Robo00Weapon01;
    else
      m_MotionID = (int)Game1.MotionID.Robo00DashShot;
    m_MotionLoop = false;
    m_WaterHeight = 0.5f;
    m_WaterRadius = 16.0f;

    if(m_TargetIndex != -1){
      m_Dir = GameMath.CloseAngle(m_Dir, m_CamDir, 0.5f);
    }

    m_DashSpeed *= 0.93f;
    m_Pos += m_DashSpeed;

    if(m_ModeTimer == 10){
      if(Battle.IsVSMode()){
        Matrix rot = Matrix.CreateRotationY(m_Dir);
        Vector3 dir = (rot.Forward+rot.Up)*0.5f;
        DashShotFireVS(dir);
      }else{
        DashShotFire();
      }
      m_RWAutoChargeTimer = m_RWAutoChargeTimerMax;
      m_RWEnergy -= m_RWEnergyCost2;
      if(m_RWEnergy < m_RWEnergyCost){
        m_RWEnergy = 0;
        m_RWEnergyCharge = true;
      }
    }

    if(m_ModeTimer++ > 25){
      m_Mode = Mode.Wait;
      m_Frame = 0.0f;
      m_MotionTimer = 0;
    }

    EffBrake(m_Pos+m_DashSpeed);
  }

  /// <summary>
  /// Punches at tick 10 with a 15-tick fist and slows the lunge after it. The mech homes on the
  /// target's facing but advances only while the target is more than 3 away horizontally or 2
  /// vertically, measured from 1 above the feet.
  /// </summary>
  void ModeAttack(){
    m_MotionID = (int)Game1.MotionID.Robo00Attack;
    m_MotionLoop = false;
    m_WaterHeight = 0.5f;
    m_WaterRadius = 16.0f;

    if(m_ModeTimer == 10){
      m_FistDispTimer = 15;
      m_AttckExist = true;
      GameSound.Play("fist", m_Pos);
    }

    if(m_ModeTimer > 10){
      m_AttackSpeed *= 0.9f;
      EffBrake(m_Pos+m_DashSpeed);
    }

    if(m_TargetIndex != -1){
      float dirx = m_TargetPos.X-m_Pos.X;
      float diry = m_TargetPos.Y-(m_Pos.Y+1.0f);
      float dirz = m_TargetPos.Z-m_Pos.Z;
      float dir = (float)(Math.Atan2(-dirx, -dirz));
      m_Dir = GameMath.CloseAngle(m_Dir, dir, 0.25f);

      if(Math.Abs(diry) > 2.0f || Math.Sqrt(dirx*dirx+dirz*dirz) > 3){
        Matrix rot = Matrix.CreateRotationY(m_Dir);
        m_Pos += rot.Forward*m_AttackSpeed;
      }
    }

    if(m_ControlType == ControlType.Player)
      DrawSystem.m_DashEffect = true;

    if(m_ModeTimer++ > 25){
      m_Mode = Mode.Wait;
      m_Frame = 0.0f;
      m_MotionTimer = 0;
    }
  }

  /// <summary>
  /// Mine has no case here, because Wait and Run place mines without entering this mode. The weapon
  /// fires and is consumed at tick 10, and the mode ends after 24 Updates.
  /// </summary>
  void ModeWeapon(){
    switch(m_LWeapon){
      case LWeaponType.Tomahawk:
        m_MotionID = (int)Game1.MotionID.Robo00Weapon00;
        break;
      case LWeaponType.Phalanx:
        m_MotionID = (int)Game1.MotionID.Robo00Weapon01;
        break;
      case LWeaponType.Hornet:
        m_MotionID = (int)Game1.MotionID.Robo00Weapon02;
        break;
      case LWeaponType.Bomb:
        m_MotionID = (int)Game1.MotionID.Robo00Weapon01;
        break;
    }
    m_MotionLoop = false;

    if(m_TargetIndex != -1){
      m_Dir = GameMath.CloseAngle(m_Dir, m_CamDir, 0.5f);
    }

    if(m_ModeTimer == 10){
      switch(m_LWeapon){
        case LWeaponType.Tomahawk:
          WeaponTomahawk();
          break;
        case LWeaponType.Phalanx:
          WeaponPhalanx();
          break;
        case LWeaponType.Hornet:
          WeaponHornet();
          break;
        case LWeaponType.Bomb:
          WeaponBomb();
          break;
      }
      m_LWeaponCount--;
    }

    if(m_ModeTimer++ > 22){
      m_Mode = Mode.Wait;
      m_Frame = 0.0f;
      m_MotionTimer = 0;
    }
  }

  /// <summary>
  /// Steps the ragdoll and rebuilds its frame as in Update's network branch, and plays the
  /// ground-hit effect once when the body is bound. After 122 Updates a living mech moves to Stand
  /// with a 5-step pose blend and 45 invulnerable ticks; a dead one moves to End.
  /// </summary>
  void ModeDown(){
    m_MotionID = (int)Game1.MotionID.Robo00Default;
    m_MotionLoop = false;

    m_RagDoll.Update();
    RigidBody.ControlPoint[] cpoint = m_RagDoll.GetControlPoint();
    Vector3 breast = (cpoint[2].Pos+cpoint[6].Pos)*0.5f;
    Vector3 head = (cpoint[1].Pos+cpoint[5].Pos)*0.5f;
    Vector3 waist = (cpoint[3].Pos+cpoint[7].Pos)*0.5f;
    Vector3 vec1 = head-breast;
    Vector3 vec2 = breast-waist;
    m_RagDollMatrix = Matrix.CreateWorld(new Vector3(0.0f, 0.0f, 0.0f), vec2, vec1);
    m_RagDollMatrix.Translation = breast+m_RagDollMatrix.Down*0.819f+m_RagDollMatrix.Backward*0.414f;

    CalcRagDollPos();

    if(m_RagDoll.IsBound()){
      m_WaterHeight = 0.5f;
      m_WaterRadius = 16.0f;
      if(!m_DownLanding){
        Vector3 ppos = m_Pos;
        ppos.Y = Map.GetHeight(ppos.X, ppos.Z);
        Map.LandingEffect(ppos);
        GameSound.Play("down", m_Pos);
        m_DownLanding = true;
      }
    }

    if(m_ModeTimer++ > 120){
      if(m_Life > 0){
        m_WaterHeight = 0.0f;
        m_WaterRadius = 0.0f;
        m_Mode = Mode.Stand;
        m_Frame = 0.0f;
        m_MotionTimer = 0;
        m_RagDoll = null;
        m_MotionLerpTimer = 5;
        m_Posture.StoreMatrix();
        m_NoDamageTimer = 45;
      }else{
        m_Mode = Mode.End;
        // In network battles, game over is not triggered from here.
        if(!Battle.IsNetworkMode())
          Battle.SetGameOver();
      }
    }
  }

  /// <summary>
  /// Decrements before the check, so 5 becomes 0 on the 5th Update; MotionControl blends the stored
  /// ragdoll pose out meanwhile.
  /// </summary>
  void ModeStand(){
    m_MotionID = (int)Game1.MotionID.Robo00Default;
    m_MotionLoop = false;

    if(--m_MotionLerpTimer < 1){
      m_Mode = Mode.Wait;
      m_Frame = 0.0f;
      m_MotionTimer = 0;
      m_RagDoll = null;
    }
  }

  /// <summary>
  /// Dashes along the current facing. The attack is enabled when the horizontal direction to the
  /// target has a dot above 0.8 with the dash direction, which is within about 37°, and the target
  /// is less than 3 higher.
  /// </summary>
  void Dash(){
    Matrix rot = Matrix.CreateRotationY(m_Dir);
    m_Mode = Mode.Dash;
    m_ModeTimer = 0;
    m_Frame = 0.0f;
    m_MotionTimer = m_MotionTimerMax;

    if(m_PowerUpTimer > 0){
      m_DashSpeed = rot.Forward;
    }else{
      m_DashSpeed = rot.Forward*0.8f;
    }

    GameEffect.PlayerDash(m_Pos);
    GameSound.Play("dash", m_Pos);
    if(m_ControlType == ControlType.Player)
      Input.SetRumbleR(15, 0.3f);
    m_EnableAttack = false;
    if(m_TargetIndex != -1){
      Vector3 vec = m_TargetPos-m_Pos;
      Vector3 vecd = m_DashSpeed;
      vec.Y = 0.0f;
      vecd.Y = 0.0f;
      vec.Normalize();
      vecd.Normalize();
      float dot = Vector3.Dot(vec, vecd);
      if(dot > 0.8f && m_TargetPos.Y-m_Pos.Y < 3.0f){
        m_EnableAttack = true;
      }
    }
  }

  /// <summary>
  /// Re-arms one jump shot for this jump.
  /// </summary>
  void Jump(){
    m_Mode = Mode.Jump;
    m_Frame = 0.0f;
    m_MotionTimer = m_MotionTimerMax;
    m_JumpSpeed = 0.7f;
    m_WaterHeight = 0.5f;
    m_WaterRadius = 32.0f;
    m_JumpShotEnable = true;
    GameSound.Play("jump", m_Pos);
  }

  /// <summary>
  /// Builds the ragdoll in body-local rest coordinates. Points 0-7 form two quads mirrored in X,
  /// and links 0-17 cross-brace them into a rigid core. Point 8 and the shoulder and hip points
  /// 9-12 are tied to that core by the remaining links. Points 13-20 hang from 9-12 along the vec*
  /// directions. Each Bone pairs a limb segment with an angle limit: π/4 for arms, π/8 for upper
  /// legs, π/5 for lower legs.
  /// </summary>
  void SetRagdoll(Vector3 spd){
    Vector3 vecf1 = Vector3.Normalize(new Vector3(1.0f, -1.0f, 0.0f));
    Vector3 vecf2 = Vector3.Normalize(vecf1+new Vector3(0.0f, 0.0f, 1.0f));
    Vector3 vecb1 = Vector3.Normalize(new Vector3(-1.0f, -1.0f, 0.0f));
    Vector3 vecb2 = Vector3.Normalize(vecb1+new Vector3(0.0f, 0.0f, 1.0f));
    Vector3 vecs1 = new Vector3((float)(Math.Sin(GameMath.PI*0.125f)), -(float)(Math.Cos(GameMath.PI*0.125f)), 0.0f);
    Vector3 vecs2 = Vector3.Normalize(vecs1+new Vector3(0.0f, 0.0f, -1.0f));
    Vector3 vecas1 = new Vector3(-(float)(Math.Sin(GameMath.PI*0.125f)), -(float)(Math.Cos(GameMath.PI*0.125f)), 0.0f);
    Vector3 vecas2 = Vector3.Normalize(vecas1+new Vector3(0.0f, 0.0f, -1.0f));
    Vector3[] points = new Vector3[]{
      new Vector3(0.388f, 1.619f, 0.897f),		//0
      new Vector3(0.621f, 2.014f, -0.414f),		//1
      new Vector3(0.586f, 0.819f, -0.414f),		//2
      new Vector3(0.457f, 0.819f, 0.512f),		//3

      new Vector3(-0.388f, 1.619f, 0.897f),		//4
      new Vector3(-0.621f, 2.014f, -0.414f),		//5
      new Vector3(-0.586f, 0.819f, -0.414f),		//6
      new Vector3(-0.457f, 0.819f, 0.512f),		//7

      new Vector3(0.0f, 2.1f, 0.4f),			//8

      new Vector3(0.713f, 1.769f, -0.188f),		//9
      new Vector3(-0.713f, 1.769f, -0.188f),		//10

      new Vector3(0.304f, 1.095f, 0.147f),		//11
      new Vector3(-0.304f, 1.095f, 0.147f),		//12

      new Vector3(0.713f, 1.769f, -0.188f)+(vecf1*0.505f),		//13
      new Vector3(0.713f, 1.769f, -0.188f)+(vecf1*0.505f)+(vecf2*0.394f),		//14
      new Vector3(-0.713f, 1.769f, -0.188f)+(vecb1*0.505f),	//15
      new Vector3(-0.713f, 1.769f, -0.188f)+(vecb1*0.505f)+(vecb2*0.394f),	//16

      new Vector3(0.304f, 1.095f, 0.147f)+(vecs1*0.382f),		//17
      new Vector3(0.304f, 1.095f, 0.147f)+(vecs1*0.382f)+(vecs2*0.713f),//18

      new Vector3(-0.304f, 1.095f, 0.147f)+(vecas1*0.382f),	//19
      new Vector3(-0.304f, 1.095f, 0.147f)+(vecas1*0.382f)+(vecas2*0.713f)//20

    };
    RigidBody.Link[] links = new RigidBody.Link[]{
      new RigidBody.Link(0, 1, 0.0f),		//0
      new RigidBody.Link(1, 2, 0.0f),		//1
      new RigidBody.Link(2, 3, 0.0f),		//2
      new RigidBody.Link(3, 0, 0.0f),		//3
      new RigidBody.Link(0, 2, 0.0f),		//4

      new RigidBody.Link(4, 5, 0.0f),		//5
      new RigidBody.Link(5, 6, 0.0f),		//6
      new RigidBody.Link(6, 7, 0.0f),		//7
      new RigidBody.Link(7, 4, 0.0f),		//8
      new RigidBody.Link(4, 6, 0.0f),		//9

      new RigidBody.Link(0, 4, 0.0f),		//10
      new RigidBody.Link(1, 5, 0.0f),		//11
      new RigidBody.Link(2, 6, 0.0f),		//12
      new RigidBody.Link(3, 7, 0.0f),		//13
      new RigidBody.Link(0, 6, 0.0f),		//14
      new RigidBody.Link(1, 7, 0.0f),		//15
      new RigidBody.Link(2, 4, 0.0f),		//16
      new RigidBody.Link(3, 5, 0.0f),		//17

      new RigidBody.Link(2, 8, 0.0f),		//18
      new RigidBody.Link(7, 8, 0.0f),		//19
      new RigidBody.Link(0, 8, 0.0f),		//20
      new RigidBody.Link(1, 8, 0.0f),		//21
      new RigidBody.Link(4, 8, 0.0f),		//22
      new RigidBody.Link(5, 8, 0.0f),		//23

      new RigidBody.Link(2, 9, 0.0f),		//24
      new RigidBody.Link(3, 9, 0.0f),		//25
      new RigidBody.Link(4, 9, 0.0f),		//26
      new RigidBody.Link(5, 9, 0.0f),		//27
      new RigidBody.Link(0, 9, 0.0f),		//28

      new RigidBody.Link(0, 10, 0.0f),		//29
      new RigidBody.Link(1, 10, 0.0f),		//30
      new RigidBody.Link(6, 10, 0.0f),		//31
      new RigidBody.Link(7, 10, 0.0f),		//32
      new RigidBody.Link(4, 10, 0.0f),		//33

      new RigidBody.Link(0, 11, 0.0f),		//34
      new RigidBody.Link(1, 11, 0.0f),		//35
      new RigidBody.Link(6, 11, 0.0f),		//36
      new RigidBody.Link(7, 11, 0.0f),		//37
      new RigidBody.Link(4, 11, 0.0f),		//38

      new RigidBody.Link(4, 12, 0.0f),		//39
      new RigidBody.Link(5, 12, 0.0f),		//40
      new RigidBody.Link(2, 12, 0.0f),		//41
      new RigidBody.Link(3, 12, 0.0f),		//42
      new RigidBody.Link(0, 12, 0.0f),		//43
    };
    int[] turn = new int[]{
      2, 6, 1, 5, 3, 7
    };
    RigidBody.Bone[] blinks = new RigidBody.Bone[]{
      new RigidBody.Bone(9, 13,0.0f, GameMath.PI*0.25f),
      new RigidBody.Bone(13, 14, 0.0f, GameMath.PI*0.25f),
      new RigidBody.Bone(10, 15, 0.0f, GameMath.PI*0.25f),
      new RigidBody.Bone(15, 16, 0.0f, GameMath.PI*0.25f),
      new RigidBody.Bone(11, 17, 0.0f, GameMath.PI*0.125f),
      new RigidBody.Bone(17, 18, 0.0f, GameMath.PI*0.2f),
      new RigidBody.Bone(12, 19, 0.0f, GameMath.PI*0.125f),
      new RigidBody.Bone(19, 20, 0.0f, GameMath.PI*0.2f),
    };
    // Uses the same yaw+PI and position as MotionControl's parent, so the ragdoll starts where the
    // mesh is.
    m_RagDollMatrix = Matrix.CreateRotationY(m_Dir+GameMath.PI);
    m_RagDollMatrix.Translation = m_Pos;
    m_RagDoll = new RigidBody();
    m_RagDoll.Initialize(points, links, m_RagDollMatrix, spd, 0.1f, blinks, turn);

    m_DownParticleTimer = 30;
  }

  /// <summary>
  /// Pushes horizontally away from expos, using +X when the two are within 0.1, and adds an upward
  /// speed equal to power.
  /// </summary>
  void Down(Vector3 expos, float power){
    m_FistDispTimer = 0;
    m_Mode = Mode.Down;
    m_Frame = 0.0f;
    m_MotionTimer = m_MotionTimerMax;
    m_ModeTimer = 0;
    m_DownLanding = false;

    Vector3 vec = m_Pos-expos;
    vec.Y = 0.0f;
    if(vec.LengthSquared() < 0.01f){
      vec = new Vector3(1.0f, 0.0f, 0.0f);
    }
    vec.Normalize();
    Vector3 vec2 = vec;

    vec *= power;
    vec.Y = power;

    SetRagdoll(vec);
    RigidBody.ControlPoint[] cpoint = m_RagDoll.GetControlPoint();
    // Core points on the side facing the hit get extra lift up to the full power, while points on
    // the far side get none. This tips the body away from the blow. For example, with power 0.4 a
    // point directly toward expos has a dot of -1, so c is 1 and it gains 0.4.
    for(int i = 0; i < 8; i++){
      Vector3 vec3 = cpoint[i].Pos-m_Pos;
      vec3.Y = 0.0f;
      vec3.Normalize();
      float c = (1.0f-Vector3.Dot(vec2, vec3))*0.5f;
      m_RagDoll.AddSpeed(i, new Vector3(0.0f, power*c, 0.0f));
    }

    CalcRagDollPos();

    if(m_ControlType == ControlType.Player)
      Input.SetRumbleL(20, 1.0f);
  }

  void Landing(){
    GameSound.Play("land", m_Pos);
    if(m_ControlType == ControlType.Player)
      Input.SetRumbleR(3, 1.0f);
  }

  /// <summary>
  /// Fires one homing shot along the arm and spreads a ring of 12 particles at 30° steps around the
  /// arm axis.
  /// </summary>
  void DashShotFire(){
    Matrix mcoc = m_Posture.GetMatrix((int)JointID.Arm_r);
    mcoc.Translation += (mcoc.Up*0.065f)+(mcoc.Backward*0.8175f);
    Vector3 vec = mcoc.Backward;

    BulletManager.Fire(BulletManager.BulletType.Homing, m_PlayerIndex, mcoc.Translation, vec, 0.66f, m_TargetIndex);

    for(int i = 0; i < 12; i++){
      Matrix mz = Matrix.CreateRotationZ((float)(i)*GameMath.PI/6.0f);
      mz *= mcoc;
      GameEffect.EmitParticle(7, mcoc.Translation, mz.Up*0.2f, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(10.0f, 6.0f, 3.0f), new Vector3(0.0f, 0.0f, 0.0f), 128.0f, 64.0f, true);
    }

    m_WaterHeight = 0.5f;
    m_WaterRadius = 32.0f;
    GameSound.Play("right_dash_fire", mcoc.Translation);
    if(m_ControlType == ControlType.Player)
      Input.SetRumbleR(8, 0.7f);
  }

  /// <summary>
  /// Two missiles leave from ports on either side of the breast. One network message carries both
  /// start positions.
  /// </summary>
  void DashShotFireVS(Vector3 fvec){
    Matrix mwaist = m_Posture.GetMatrix((int)JointID.Breast);

    Vector3[] spos = new Vector3[2];
    spos[0] = mwaist.Translation+(mwaist.Right*0.45f)+(mwaist.Down*0.1341f)+(mwaist.Backward*0.4897f);
    spos[1] = mwaist.Translation+(mwaist.Left*0.45f)+(mwaist.Down*0.1341f)+(mwaist.Backward*0.4897f);

    for(int i = 0; i < 2; i++){
      fvec.Normalize();
      BulletManager.Fire(BulletManager.BulletType.AntiAirMissile, m_PlayerIndex, spos[i], fvec, 1.0f, m_TargetIndex); 
    }
    if(Battle.IsNetworkMode())
      Battle.SendFireData((int)(BulletManager.BulletType.AntiAirMissile), spos[0], spos[1], fvec, m_TargetIndex);

    GameSound.Play("phalanx_fire", (spos[0]+spos[1])*0.5f);
  }

  /// <summary>
  /// Fires 13 pellets: one straight and a ring of 12 whose upward spread alternates between 0.5 and
  /// 0.25. The 15-tick hold keeps the aim pose up after the shot.
  /// </summary>
  void JumpShotFire(){
    Matrix mcoc = m_Posture.GetMatrix((int)JointID.Arm_r);
    mcoc.Translation += (mcoc.Up*0.065f)+(mcoc.Backward*0.8175f);
    Vector3 vec = mcoc.Backward;

    BulletManager.Fire(BulletManager.BulletType.ShotGun, m_PlayerIndex, mcoc.Translation, vec, 1.0f, m_TargetIndex);

    for(int i = 0; i < 12; i++){
      Matrix mz = Matrix.CreateRotationZ((float)(i)*GameMath.PI/6.0f);
      mz *= mcoc;
      if((i&1) == 0)
        vec = mz.Backward+(mz.Up*0.5f);
      else
        vec = mz.Backward+(mz.Up*0.25f);
      BulletManager.Fire(BulletManager.BulletType.ShotGun, m_PlayerIndex, mcoc.Translation, vec, 1.0f, m_TargetIndex);
    }
    m_ShotHoldTimer = 15;
    GameSound.Play("right_jump_fire", mcoc.Translation);
    if(m_ControlType == ControlType.Player)
      Input.SetRumbleR(8, 0.7f);
  }

  /// <summary>
  /// VS jump shot: one anti-surface round aimed at the target when locked, otherwise along the arm.
  /// </summary>
  void JumpShotFire2(){
    Matrix mcoc = m_Posture.GetMatrix((int)JointID.Arm_r);
    mcoc.Translation += (mcoc.Up*0.065f)+(mcoc.Backward*0.8175f);
    Vector3 vec;
    if(m_TargetIndex != -1){
      vec = m_TargetPos-mcoc.Translation;
      vec.Normalize();
    }else{
      vec = mcoc.Backward;
    }

    BulletManager.Fire(BulletManager.BulletType.AntiSurfaceBom, m_PlayerIndex, mcoc.Translation, vec, 1.5f, m_TargetIndex);
    if(Battle.IsNetworkMode()){
      Battle.SendFireData((int)(BulletManager.BulletType.AntiSurfaceBom), mcoc.Translation, Vector3.Zero, vec, m_TargetIndex);
    }

    m_ShotHoldTimer = 15;
    GameSound.Play("right_jump_fire", mcoc.Translation);
  }

  /// <summary>
  /// Tests the 0.5 segment in front of the fist muzzle, with radius 2 in VS and 1 otherwise, and
  /// blow power 0.3. A hit disarms further checks for this punch.
  /// </summary>
  void CheckAttack(){
    Matrix mcoc = m_Posture.GetMatrix((int)JointID.Arm_r);
    mcoc.Translation += (mcoc.Up*0.065f)+(mcoc.Backward*0.8175f);
    Vector3 apos = mcoc.Translation+(mcoc.Forward*0.5f);
    Vector3 apos2 = mcoc.Translation;

    Vector3 hpos;
    if(Battle.IsVSMode()){
      if(Battle.CheckDamage(m_PlayerIndex, apos, apos2, 2.0f, Params.m_AttackDamage, 0.3f, out hpos)){
        m_AttckExist = false;
      }
    }else{
      if(Battle.CheckDamage(m_PlayerIndex, apos, apos2, 1.0f, Params.m_AttackDamage, 0.3f, out hpos)){
        m_AttckExist = false;
      }
    }
  }

  /// <summary>
  /// pos2 points from this Update's foot position back to last Update's, so samples at 0, 0.25, 0.5
  /// and 0.75 fill the gap at dash speed. The attack motion gets the trail only for its first 20
  /// frames.
  /// </summary>
  void EffDash(){
    Vector3[] pos1 = new Vector3[2];
    Vector3[] pos2 = new Vector3[2];
    Matrix mr;
    mr = m_Posture.GetMatrix((int)JointID.Foot_l);
    pos1[0] = mr.Translation+(mr.Backward*0.35f)+(mr.Down*0.3f);
    mr = m_Posture.GetMatrix((int)JointID.Foot_r);
    pos1[1] = mr.Translation+(mr.Backward*0.35f)+(mr.Down*0.3f);
    for(int i = 0; i < 2; i++){
      pos2[i] = m_DashEffPos[i]-pos1[i];
      m_DashEffPos[i] = pos1[i];
    }

    if(m_MotionID == (int)Game1.MotionID.Robo00Dash || (m_MotionID == (int)Game1.MotionID.Robo00Attack && m_Frame < 20.0f)){
      for(int i = 0; i < 2; i++){
        GameEffect.EmitParticle(4, pos1[i], new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(1.0f, 0.7f, 0.5f), new Vector3(0.0f, 0.0f, 0.0f), 128.0f, 96.0f, true);
        GameEffect.EmitParticle(4, pos1[i]+pos2[i]*0.25f, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(1.0f, 0.7f, 0.5f), new Vector3(0.0f, 0.0f, 0.0f), 128.0f, 96.0f, true);
        GameEffect.EmitParticle(3, pos1[i]+pos2[i]*0.5f, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(1.0f, 0.7f, 0.5f), new Vector3(0.0f, 0.0f, 0.0f), 128.0f, 96.0f, true);
        GameEffect.EmitParticle(3, pos1[i]+pos2[i]*0.75f, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(1.0f, 0.7f, 0.5f), new Vector3(0.0f, 0.0f, 0.0f), 128.0f, 96.0f, true);
      }
    }
  }

  /// <summary>
  /// Three dust puffs at random spots within ±1 on X and Z around pos.
  /// </summary>
  void EffBrake(Vector3 pos){
    for(int i = 0; i < 3; i++){
      GameEffect.EmitParticle(10, pos+new Vector3(Game1.GetRandom(-1.0f, 1.0f), 0.0f, Game1.GetRandom(-1.0f, 1.0f)), new Vector3(0.0f, Game1.GetRandom(0.02f, 0.05f), 0.0f), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.05f, 0.05f, 0.05f), new Vector3(0.0f, 0.0f, 0.0f), Game1.GetRandomInt(128, 256), Game1.GetRandomInt(256, 512), true);
    }
  }

  void WeaponTomahawk(){
    Matrix mstore = m_Posture.GetMatrix((int)JointID.Arm_l);
    mstore.Translation += (mstore.Up*0.035f)+(mstore.Backward*0.98f);
    Vector3 vec = mstore.Backward;

    BulletManager.Fire(BulletManager.BulletType.Tomahawk, m_PlayerIndex, mstore.Translation, vec, 0.25f, m_TargetIndex);
    if(Battle.IsNetworkMode()){
      Battle.SendFireData((int)(BulletManager.BulletType.Tomahawk), mstore.Translation, Vector3.Zero, vec, m_TargetIndex);
    }
    TomahawkEffect(mstore.Translation, vec);

    GameSound.Play("right_dash_fire", mstore.Translation);
  }

  /// <summary>
  /// Fires 32 rounds, alternating between the two breast ports with i&amp;1. Each round goes
  /// forward with a random up component from 0 to 1 and a random sideways component from -1 to 1.
  /// </summary>
  void WeaponPhalanx(){
    Matrix mr = Matrix.CreateRotationY(m_Dir);

    Matrix mwaist = m_Posture.GetMatrix((int)JointID.Breast);
    Vector3[] spos = new Vector3[2];
    spos[0] = mwaist.Translation+(mwaist.Right*0.45f)+(mwaist.Down*0.1341f)+(mwaist.Backward*0.4897f);
    spos[1] = mwaist.Translation+(mwaist.Left*0.45f)+(mwaist.Down*0.1341f)+(mwaist.Backward*0.4897f);

    for(int i = 0; i < 32; i++){
      Vector3 vec = mr.Forward+(mr.Up*Game1.GetRandom(0.0f, 1.0f))+(mr.Right*Game1.GetRandom(-1.0f, 1.0f));
      vec.Normalize();
      BulletManager.Fire(BulletManager.BulletType.Phalanx, m_PlayerIndex, spos[i&1], vec, 0.5f, m_TargetIndex); 
    }

    GameSound.Play("phalanx_fire", (spos[0]+spos[1])*0.5f);
  }

  /// <summary>
  /// Battle holds one Hornet. A new launch ends and replaces any existing one, whoever launched it.
  /// </summary>
  void WeaponHornet(){
    if(Battle.m_Hornet != null){
      if(Battle.m_Hornet.IsExist())
        Battle.m_Hornet.Quit();
      Battle.m_Hornet = null;
    }

    Matrix mwaist = m_Posture.GetMatrix((int)JointID.Breast);
    Matrix mH = Matrix.CreateWorld(new Vector3(0.0f, 0.0f, 0.0f), mwaist.Backward, mwaist.Down);
    mH.Translation = mwaist.Translation + (mwaist.Backward*0.3421f) + (mwaist.Down*0.65f);

    Battle.m_Hornet = new Hornet();
    Battle.m_Hornet.Initialize(mH, m_PlayerIndex);

    for(int i = 0; i < 24; i++){
      GameEffect.EmitParticle(Game1.GetRandomInt(10, 20), mH.Translation, new Vector3(Game1.GetRandom(-0.15f, 0.15f), Game1.GetRandom(-0.15f, 0.15f), Game1.GetRandom(-0.15f, 0.15f)), new Vector3(0.0f, -0.03f, 0.0f), new Vector3(6.0f, 7.0f, 3.0f), new Vector3(0.0f, 0.0f, 0.0f), 64.0f, 24.0f, true);
    }

    GameSound.Play("right_jump_fire", mH.Translation);
  }

  /// <summary>
  /// Two bombs at 45° up along the facing, one from each breast port.
  /// </summary>
  void WeaponBomb(){
    Matrix mr = Matrix.CreateRotationY(m_Dir);

    Matrix mwaist = m_Posture.GetMatrix((int)JointID.Breast);
    Vector3[] spos = new Vector3[2];
    spos[0] = mwaist.Translation+(mwaist.Right*0.45f)+(mwaist.Down*0.1341f)+(mwaist.Backward*0.4897f);
    spos[1] = mwaist.Translation+(mwaist.Left*0.45f)+(mwaist.Down*0.1341f)+(mwaist.Backward*0.4897f);

    Vector3 vec = mr.Forward+mr.Up;
    vec.Normalize();
    BulletManager.Fire(BulletManager.BulletType.Bomb, m_PlayerIndex, spos[0], vec, 0.75f, m_TargetIndex); 
    BulletManager.Fire(BulletManager.BulletType.Bomb, m_PlayerIndex, spos[1], vec, 0.75f, m_TargetIndex); 
    if(Battle.IsNetworkMode())
      Battle.SendFireData((int)(BulletManager.BulletType.Bomb), spos[0], spos[1], vec, m_TargetIndex);

    BombEffect(spos[0], spos[1]);
    GameSound.Play("right_jump_fire", (spos[0]+spos[1])*0.5f);
  }

  void WeaponMine(){
    int idx = Battle.SetMine(m_PlayerIndex, m_Pos);
    if(Battle.IsNetworkMode()){
      Battle.SendMineData(false, idx, m_Pos);
    }
  }

  /// <summary>
  /// Requires a live ragdoll; caches the shoulder, elbow and hand points.
  /// </summary>
  public void CalcRagDollPos(){
    RigidBody.ControlPoint[] cpoint = m_RagDoll.GetControlPoint();
    m_LShoulderPos = cpoint[9].Pos;
    m_LArmPos = cpoint[13].Pos;
    m_LHandPos = cpoint[14].Pos;
    m_RShoulderPos = cpoint[10].Pos;
    m_RArmPos = cpoint[15].Pos;
    m_RHandPos = cpoint[16].Pos;
  }

  /// <summary>
  /// The target is 2.5 above m_CamHeight at the mech's X and Z, and the camera sits 7 back along
  /// the yaw/pitch rotation. At yaw 0 and pitch 0, Backward is +Z, so the camera is at the target
  /// plus (0, 0, 7).
  /// </summary>
  void GetCameraPos(out Vector3 tag, out Vector3 pos){
    Matrix mat = Matrix.CreateFromYawPitchRoll(m_CamDir, m_CamPitch, 0.0f);
    tag = m_Pos;
    tag.Y = m_CamHeight;
    tag = tag+(new Vector3(0.0f, 2.5f, 0.0f));
    pos = (tag)+(mat.Backward*7.0f);
  }

  /// <summary>
  /// A weapon pickup replaces the current left weapon and its count. PowerUp only sets 300 ticks
  /// and keeps the weapon.
  /// </summary>
  void CheckItem(){
    Map.ItemID ctype = Map.GetItem(m_Pos);
    if(ctype != Map.ItemID.None){
      switch(ctype){
        case Map.ItemID.Tomahawk:
          m_LWeapon = LWeaponType.Tomahawk;
          m_LWeaponCount = 3;
          break;
        case Map.ItemID.Phalanx:
          m_LWeapon = LWeaponType.Phalanx;
          m_LWeaponCount = 1;
          break;
        case Map.ItemID.Hornet:
          m_LWeapon = LWeaponType.Hornet;
          m_LWeaponCount = 1;
          break;
        case Map.ItemID.Bomb:
          m_LWeapon = LWeaponType.Bomb;
          m_LWeaponCount = 3;
          break;
        case Map.ItemID.PowerUp:
          m_PowerUpTimer = 300;
          break;
        case Map.ItemID.Mine:
          m_LWeapon = LWeaponType.Mine;
          m_LWeaponCount = 3;
          break;
      }
      GameSound.Play("item");
    }
  }

  /// <summary>
  /// The right trigger counts as held past half travel; the other inputs are press events from
  /// Input. Targeting runs only for pad-controlled mechs.
  /// </summary>
  void PlayerControl(){
    var xbpad = Input.GetDefaultPad();
    m_LStick.X = xbpad.ThumbSticks.Left.X;
    m_LStick.Y = xbpad.ThumbSticks.Left.Y;
    m_RStick.X = xbpad.ThumbSticks.Right.X;
    m_RStick.Y = xbpad.ThumbSticks.Right.Y;
    if(xbpad.Triggers.Right > 0.5f)
      m_BtnRWNow = true;
    else
      m_BtnRWNow = false;
    m_BtnRWOn = Input.OnTrigRight();
    m_BtnDash = Input.OnButtonX();
    m_BtnJump = Input.OnButtonA();
    m_BtnLockOn = Input.OnButtonY();
    m_BtnLW = Input.OnTrigLeft();
    CameraControl();
  }

  /// <summary>
  /// Targets index 0 and turns pad 1 presses into latches that repeat the input each Update until Y
  /// clears them. A on pad 1 knocks the mech down with power 0.3.
  /// </summary>
  void CPUControl(){
    m_TargetIndex = 0;

    NullControl();

    if(Input.OnButtonY(1)){
      m_CPUMove = 0;
      m_CPUJump = 0;
      m_CPUShot = 0;
    }

    if(Input.OnLeft(1))
      m_CPUMove = 1;
    if(Input.OnRight(1))
      m_CPUMove = 2;
    if(Input.OnUp(1))
      m_CPUJump = 1;
    if(Input.OnButtonA(1))
      Down(m_Pos, 0.3f);

    if(Input.OnTrigLeft(1))
      m_CPUShot = 2;
    if(Input.OnTrigRight(1))
      m_CPUShot = 3;
    if(Input.OnButtonX(1))
      m_BtnLW = true;

    if(m_CPUMove == 1)
      m_LStick.X = 1.0f;
    if(m_CPUMove == 2)
      m_LStick.X = -1.0f;

    if(m_CPUJump == 1)
      m_BtnJump = true;

    if(m_CPUShot == 1){
      m_BtnRWNow = true;
      m_FireOffset = OffsetType.None;
    }
    if(m_CPUShot == 2){
      m_BtnRWNow = true;
      m_FireOffset = OffsetType.Left;
    }
    if(m_CPUShot == 3){
      m_BtnRWNow = true;
      m_FireOffset = OffsetType.Right;
    }

    // Same aiming math as CameraControl, without the manual fallback.
    if(Battle.GetTargetPos(m_TargetIndex, out m_TargetPos)){
      float dirx = m_TargetPos.X-m_CamPos.X;
      float diry = m_TargetPos.Y-m_CamPos.Y;
      float dirz = m_TargetPos.Z-m_CamPos.Z;
      float dir = (float)(Math.Atan2(-dirx, -dirz));
      m_CamDir = GameMath.CloseAngle(m_CamDir, dir, 0.1f);
      float hlen = (float)(Math.Sqrt(dirx*dirx+dirz*dirz));
      float cpitch = (float)(Math.Atan2(diry, hlen));
      m_CamPitch = GameMath.CloseAngle2(m_CamPitch, cpitch*0.5f, 0.1f);

      dirx = m_TargetPos.X-m_Pos.X;
      diry = m_TargetPos.Y-m_Pos.Y+1.5f;
      dirz = m_TargetPos.Z-m_Pos.Z;
      hlen = (float)(Math.Sqrt(dirx*dirx+dirz*dirz));
      cpitch = (float)(Math.Atan2(diry, hlen));
      m_WeaponPitch = GameMath.CloseAngle2(m_WeaponPitch, cpitch, 0.25f);
    }
  }

  void NullControl(){
    m_LStick.X = 0.0f;
    m_LStick.Y = 0.0f;
    m_RStick.X = 0.0f;
    m_RStick.Y = 0.0f;
    m_BtnRWNow = false;
    m_BtnRWOn = false;
    m_BtnDash = false;
    m_BtnJump = false;
    m_BtnLockOn = false;
    m_BtnLW = false;
  }

  /// <summary>
  /// A ring of 12 particles at 30° steps around the throw direction.
  /// </summary>
  public void TomahawkEffect(Vector3 pos, Vector3 vec){
    Matrix mb = Matrix.CreateWorld(Vector3.Zero, vec, Vector3.Up);

    for(int i = 0; i < 12; i++){
      Matrix mz = Matrix.CreateRotationZ((float)(i)*GameMath.PI/6.0f);
      mz *= mb;
      GameEffect.EmitParticle(15, pos, mz.Up*0.1f, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(10.0f, 6.0f, 3.0f), new Vector3(0.0f, 0.0f, 0.0f), 200.0f, 96.0f, true);
    }
  }

  public void BombEffect(Vector3 pos0, Vector3 pos1){
    GameEffect.EmitParticle(5, pos0, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.01f, 0.0f), new Vector3(1.0f, 1.0f, 1.0f), new Vector3(0.0f, 0.0f, 0.0f), 512.0f, 256.0f, true);
    GameEffect.EmitParticle(5, pos1, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.01f, 0.0f), new Vector3(1.0f, 1.0f, 1.0f), new Vector3(0.0f, 0.0f, 0.0f), 512.0f, 256.0f, true);
  }

  /// <summary>
  /// Set by CheckDamage on any counted hit and kept until ResetDamaged.
  /// </summary>
  public bool IsDamaged(){
    return(m_Damaged);
  }

  public void ResetDamaged(){
    m_Damaged = false;
  }
};

}
