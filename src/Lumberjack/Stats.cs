/*
 * Keeps game statistics in three static tables keyed by name, one each for int, float and string
 * values. Init must run before any other call, because it creates the tables. The same name can
 * exist separately in each table. Queries return a fixed fallback for missing names, and Reset
 * empties all three tables.
 */
using System.Collections.Generic;

namespace Lumberjack
{
    public class Stats
    {
        private static Dictionary<string, int> m_IntStats;
        private static Dictionary<string, float> m_FloatStats;
        private static Dictionary<string, string> m_StringStats;

        /**
         *	Properties
         */
        public Dictionary<string, int> IntStats         { get { return m_IntStats; } }
        /// <summary>
        /// These instance properties return the shared static tables, which callers can change
        /// directly.
        /// </summary>
        public Dictionary<string, float> FloatStats     { get { return m_FloatStats; } }
        public Dictionary<string, string> StringStats   { get { return m_StringStats; } }

        /**
         *	Initializer
         */
        public static void Init()
        {
            m_IntStats = new Dictionary<string, int>();
            m_FloatStats = new Dictionary<string, float>();
            m_StringStats = new Dictionary<string, string>();
        }

        /**
         *	Append functions
         */
        private static void AddIntEntry(string key, int initialValue)
        {
            // Dictionary.Add throws on a duplicate key, so the public callers check ContainsKey
            // first.
            m_IntStats.Add(key, initialValue);
        }
        private static void AddFloatEntry(string key, float initialValue)
        {
            m_FloatStats.Add(key, initialValue);
        }
        private static void AddStringEntry(string key, string initialValue)
        {
            m_StringStats.Add(key, initialValue);
        }

        /**
         *	Setter functions
         */
        public static void SetStat(string stat, int value)
        {
            // A missing name is added with the value and then assigned the same value again, so
            // either way the stat ends up equal to the value.
            if (!m_IntStats.ContainsKey(stat))
                AddIntEntry(stat, value);

            m_IntStats[stat] = value;
        }
        public static void SetStat(string stat, float value)
        {
            if (!m_FloatStats.ContainsKey(stat))
                AddFloatEntry(stat, value);

            m_FloatStats[stat] = value;
        }
        public static void SetStat(string stat, string value)
        {
            if (!m_StringStats.ContainsKey(stat))
                AddStringEntry(stat, value);

            m_StringStats[stat] = value;
        }

        /**
         *	Increment a stat value
         */
        public static void IncrementStat(string stat, int delta)
        {
            // A missing name starts at delta, as if from zero. For example, two calls of
            // IncrementStat("x", 1) leave x at 2.
            if (!m_IntStats.ContainsKey(stat))
            {
                AddIntEntry(stat, delta);
                return;
            }

            m_IntStats[stat] += delta;
        }
        public static void IncrementStat(string stat, float delta)
        {
            if (!m_FloatStats.ContainsKey(stat))
            {
                AddFloatEntry(stat, delta);
                return;
            }

            m_FloatStats[stat] += delta;
        }

        /**
         *	Query a stat
         */
        public static int QueryIntStat(string stat)
        {
            // The fallback of -1 cannot be told apart from a stored value of -1. The string query
            // returns the text "null", not a null reference.
            if (!m_IntStats.ContainsKey(stat))
                return -1;

            return m_IntStats[stat];
        }
        public static float QueryFloatStat(string stat)
        {
            if (!m_FloatStats.ContainsKey(stat))
                return -1.0f;

            return m_FloatStats[stat];
        }
        public static string QueryStringStat(string stat)
        {
            if (!m_StringStats.ContainsKey(stat))
                return "null";

            return m_StringStats[stat];
        }

        /**
         *	RESET STATS
         */
        public static void Reset()
        {
            // The tables are emptied but kept, so calls keep working without another Init.
            m_IntStats.Clear();
            m_FloatStats.Clear();
            m_StringStats.Clear();
        }
    }
}
