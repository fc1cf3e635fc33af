/*
 * Reads enemy stat settings from GameSettingLO once in Init and serves them. Base hp, atk and def
 * and their growth coefficients are drawn at random between their min and max on each call. Move
 * speed, attack speed, attack range and view range are returned as fixed values. Init must run
 * before any getter, otherwise every field is 0.
 */
using Common;
using UnityEngine;
using GameLogic;

namespace GameLogic
{
    public class EnemyProFactor
    {
        #region Properties
        private float m_BaseHpMin;
        private float m_BaseHpMax;
        private float m_BaseAtkMin;
        private float m_BaseAtkMax;
        private float m_BaseDefMin;
        private float m_BaseDefMax;
        private float m_HpGrowMin;
        private float m_HpGrowMax;
        private float m_AtkGrowMin;
        private float m_AtkGrowMax;
        private float m_DefGrowMin;
        private float m_DefGrowMax;
        private float m_MoveSpeed;
        private float m_AttackSpeed;
        private float m_AttackRange;
        private float m_ViewRange;
        #endregion

        #region Init
        public void Init()
        {
            m_BaseHpMin = GetValue("Enemy_BaseHpMin");
            m_BaseHpMax = GetValue("Enemy_BaseHpMax");
            m_BaseAtkMin = GetValue("Enemy_BaseAtkMin");
            m_BaseAtkMax = GetValue("Enemy_BaseAtkMax");
            m_BaseDefMin = GetValue("Enemy_BaseDefMin");
            m_BaseDefMax = GetValue("Enemy_BaseDefMax");

            m_HpGrowMin = GetValue("Enemy_HpGrowMin");
            m_HpGrowMax = GetValue("Enemy_HpGrowMax");
            m_AtkGrowMin = GetValue("Enemy_AtkGrowMin");
            m_AtkGrowMax = GetValue("Enemy_AtkGrowMax");
            m_DefGrowMin = GetValue("Enemy_DefGrowMin");
            m_DefGrowMax = GetValue("Enemy_DefGrowMax");

            m_MoveSpeed = GetValue("Enemy_MoveSpeed");
            m_AttackSpeed = GetValue("Enemy_AtkSpeed");
            m_AttackRange = GetValue("Enemy_AttackRange");
            m_ViewRange = GetValue("Enemy_ViewRange");
        }
        #endregion

        /// <summary>
        /// Parsing with InvariantCulture means a value such as "1.5" reads the same on every device
        /// locale. Non-numeric content makes float.Parse throw, which stops Init partway through.
        /// </summary>
        private float GetValue(string key)
        {
            return float.Parse(GameSettingLO.Get(key).Content, System.Globalization.CultureInfo.InvariantCulture);
        }


        // 获取基础值
        public float GetBaseHp()
        {
            // Each call draws a new value, so two calls for the same enemy can differ. Callers
            // that need one value must store it.
            return RandomUtils.GetRandom(m_BaseHpMin, m_BaseHpMax);
        }

        public float GetBaseAtk()
        {
            return RandomUtils.GetRandom(m_BaseAtkMin, m_BaseAtkMax);
        }

        public float GetBaseDef()
        {
            return RandomUtils.GetRandom(m_BaseDefMin, m_BaseDefMax);
        }

        // 获取成长系数
        public float GetHpGrow()
        {
            // Growth coefficients are also drawn fresh on every call, the same way as the base
            // values.
            return RandomUtils.GetRandom(m_HpGrowMin, m_HpGrowMax);
        }
        public float GetAtkGrow()
        {
            return RandomUtils.GetRandom(m_AtkGrowMin, m_AtkGrowMax);
        }
        public float GetDefGrow()
        {
            return RandomUtils.GetRandom(m_DefGrowMin, m_DefGrowMax);
        }

        // 获取怪物移动速度
        public float MoveSpeed
        {
            get
            {
                return m_MoveSpeed;
            }
        }

        // 获取怪物攻击速度
        public float AttackSpeed
        {
            get
            {
                return m_AttackSpeed;
            }
        }

        // 获取怪物攻击距离
        public float AttackRange
        {
            get
            {
                return m_AttackRange;
            }
        }

        // 获取怪物视野范围
        public float ViewRange
        {
            get
            {
                return m_ViewRange;
            }
        }
    }
}
