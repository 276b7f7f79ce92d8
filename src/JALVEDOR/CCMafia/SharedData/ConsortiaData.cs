/*
 * Plain holder for the player's consortia state. Only consortiaMySelf is built in the constructor,
 * so m_ConsortiaBufNum stays null until a caller assigns it.
 */
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.SharedData
{
	public class ConsortiaData
	{
		public const string CONSORTIA_DATA_ID = "JALVEDOR.SharedData.ConsortiaData";

		public ConsortiaData()
		{
			this.consortiaMySelf = new MSG_RESP_CONSORTIAMYSELF();
		}

		public MSG_RESP_CONSORTIAMYSELF consortiaMySelf { get; set; }

	    public  MSG_RESP_CONSORTIABUYBUFFERINFO m_ConsortiaBuyBufferInfo { get; set; }
	    
		public int consortiaWealth { get; set; }
        public Dictionary<int, int> m_ConsortiaBufNum { get; set; }

	}
}
