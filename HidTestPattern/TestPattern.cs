/*
 * Holds a test pattern's start position, track pitch values and mode flags, plus a list of pattern
 * sets. AddPattern turns one string array into a set of up to three bit-pattern/count pairs, and
 * TotalTrackCount sums the track counts of all stored sets.
 */
using System;
using System.Collections;

namespace HidTestPattern
{
	[Serializable]
    public class CTestPattern
    {
        public double dStartXMm;
        public double dStartYMm;
        public double dTrackPitchMicrons;
        public double dTrackPitchMicronsFinal;
        public bool bHighRes;
        public bool bBidirectional;
        public ArrayList m_Patterns;
        public CTestPattern()
        {
            m_Patterns = new ArrayList();
        }
        /// <summary>
        /// Needs at least three entries: track count, then bit pattern and count-or-mm pairs.
        /// </summary>
        public void AddPattern(string[] sPatternInfo)
        {
            CPatternSet Pattern = new CPatternSet(3);   // max number of patterns is currently 3
			Pattern.sTrackCount = sPatternInfo[0];
            Pattern.Patterns[0] = new CPattern();
			Pattern.Patterns[0].sBitPattern = sPatternInfo[1];
			Pattern.Patterns[0].sCountOrMm = sPatternInfo[2];
			// Five or more entries add the second pair from indexes 3 and 4, and seven or more add
			// the third from indexes 5 and 6; unfilled slots stay null.
			if (sPatternInfo.Length > 4)
			{
				Pattern.Patterns[1] = new CPattern();
				Pattern.Patterns[1].sBitPattern = sPatternInfo[3];
				Pattern.Patterns[1].sCountOrMm = sPatternInfo[4];
			}
			if (sPatternInfo.Length > 6)
			{
				Pattern.Patterns[2] = new CPattern();
				Pattern.Patterns[2].sBitPattern = sPatternInfo[5];
				Pattern.Patterns[2].sCountOrMm = sPatternInfo[6];
			}
			m_Patterns.Add(Pattern);
        }
        public void ClearPatterns()
        {
            m_Patterns.Clear();
        }
        public int TotalTrackCount()
        {
            int iTotalCount = 0;
            foreach (CPatternSet Ptr in m_Patterns)
            {
                int iCount = 0;
                // Unparsable counts are ignored and treated as zero, and non-positive counts are
                // skipped, so "4", "x" and "-2" total 4.
                try
                {
                    iCount = Convert.ToInt32(Ptr.sTrackCount);
                }
                catch
                {
                }
                if (iCount > 0)
                    iTotalCount += iCount;
            }
            return iTotalCount;
        }
		[Serializable]
		public class CPattern
		{
			public string sBitPattern;
			public string sCountOrMm;
		}
		[Serializable]
		public class CPatternSet
		{
			public string sTrackCount;
			public CPattern[] Patterns;
			public CPatternSet(int iMaxPatterns)
			{
				Patterns = new CPattern[iMaxPatterns];
			}
		}
	}
}
