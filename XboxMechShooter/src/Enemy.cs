/*
 * Defines a base enemy that other enemy types extend, holding existence, alive and intro flags
 * plus an optional array of damageable targets. Subclasses override the empty lifecycle hooks and
 * the collision and damage checks; the base checks never report contact or a hit. Each nested
 * Target keeps its own life, floored at zero, and reports whether it can currently take damage.
 * The constructor leaves m_Target null, so a subclass must assign it before GetNumTarget or
 * GetTarget are called.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using ContentExReader360;
using DrawSystem360;

namespace XboxMechShooter
{
    public class Enemy
    {
        public bool m_Exist;        // ả݂͑Ă邩ǂ(
        public bool m_Alive;        // bĂ邩ǂ
        public bool m_Intro;        // ̃Gl~݂̑̂ŁCeϩx͒ڂł͂Ȃ(
        /// <summary>
        /// Starts null in the constructor; GetNumTarget and GetTarget read it without a null check,
        /// so a subclass must fill it first.
        /// </summary>
        public Target[] m_Target;   // ^[Qbg

        //=============================================
        // R
        //=============================================
        public Enemy()
        {
            m_Exist = true;    // ́C
            m_Alive = true;    // ͐
            m_Intro = true;
            m_Target = null;
        }

        /// <summary>
        /// Lifecycle hooks for subclasses to override; the base bodies do nothing.
        /// </summary>
        public virtual void Initialize()
        {
        }
        public virtual void Update()
        {
        }
        public virtual void Render()
        {
        }
        public virtual void Quit()
        {
        }

        //---------------------------------------------
        // W|Cg߂
        //---------------------------------------------
        public bool IsExist()
        {
            return m_Exist;
        }

        //---------------------------------------------
        // ܂߂(
        //---------------------------------------------
        public bool IsAlive()
        {
            return m_Alive;
        }

        //---------------------------------------------
        // ܂߂(
        //---------------------------------------------
        public bool IsIntro()
        {
            return m_Intro;
        }

        //---------------------------------------------
        // ̐̔߂
        //---------------------------------------------
        public int GetNumTarget()
        {
            // Throws if m_Target has not been assigned.
            return m_Target.Length;
        }
        //---------------------------------------------
        // ^[Qbgf[^߂
        //---------------------------------------------
        public Target GetTarget( int idx )
        {
            // idx must lie in 0 to GetNumTarget()-1; any other value makes the array access throw.
            return m_Target[ idx ];
        }

        #region walking
        //---------------------------------------------
        // oEeB[binz
        // @pos = ̓WiʒuCnreWiʒu
        //=============================================
        public virtual bool CheckBodyColi( Vector3 pos, float radius, out Vector3 newpos )
        {
            // Base version leaves the position unchanged and reports no contact; an override can
            // write a corrected position to newpos.
            newpos = pos;
            return false;
        }
        #endregion
        #region damage
        //---------------------------------------------
        // _[WzСj
        // @pos0 = n_, pos1 = I_, radius = a, out hitpos = _Wi[
        //---------------------------------------------
        public virtual bool CheckDamage( Vector3 pos0, Vector3 pos1, float radius, int dmg, out Vector3 hitpos )
        {
            // Base version reports no hit and sets hitpos to the segment start pos0; dmg is not
            // used here.
            hitpos = pos0;

            return false;
        }
        #endregion
        #region sub class
        //---------------------------------------------
        // ^[Qbgf[^
        //---------------------------------------------
		public class Target
        {
            public int m_Life;      // 
            public int m_LifeMax;   // 
            public bool m_Active;   // ^[Qbgɓ邩ǂ
            public bool m_Exist;    // ǂ
            public Vector3 m_Pos;    // ʒu
            public float m_Radius;  // aa

    		//---------------------------------------------
            // R
            //=============================================
		    public Target( int life, bool active, bool exist, Vector3 pos, float radius )
            {
                m_Life = life;
                // Keeps the starting life, so later damage can be compared against the full
                // amount.
                m_LifeMax = life;
                m_Active = active;
                m_Exist = exist;
                m_Pos = pos;
                m_Radius = radius;
            }

            //-----------------------------------------
            // _[W
            //=========================================
            public void Damage( int dmg )
            {
                m_Life -= dmg;
                // Floors life at zero: with 5 life and 8 damage, life ends at 0 rather than -3.
                if ( m_Life < 0 ) m_Life = 0;
            }

            //-----------------------------------------
            // _[W媎ߕԂ
            //=========================================
            public bool IsDamageEnable()
            {
                // All three conditions must hold, so a target that is not present, inactive, or
                // already at 0 life cannot take damage.
                if ( m_Exist && m_Active && m_Life > 0 ) return true;
                return false;
            }
        }
        #endregion
    }
}
