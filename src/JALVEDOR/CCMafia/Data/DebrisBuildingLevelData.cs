/*
 * Extends the general level data with gem outcomes read from the Point_Return attribute as rows of
 * two integers: probability, then amount.
 */
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class DebrisBuildingLevelData: GeneralBuildingLevelData
	{
		public GemProbability[] GemProbabilities
		{
			get;
			protected set;
		}
		
		public override void Load (XmlElement pElem)
		{
			base.Load(pElem);
			
			int[,] buildingEvolution = XmlHelper.ReadInteger2DArrayAttribute(pElem, "Point_Return", 2);
			if (buildingEvolution == null)
			{
				// A missing attribute gives an empty array rather than null.
				this.GemProbabilities = new GemProbability[0];
				return;
			}
			int n = buildingEvolution.GetLength(0);
			this.GemProbabilities = new GemProbability[n];
			float totalP = 0;
			for (int i = 0; i < n; i++)
			{
				var gemPrize = new GemProbability();
				// Probabilities are stored in ten-thousandths, so a raw 2500 becomes 0.25.
				gemPrize.Probability = buildingEvolution[i, 0] / (float)10000;
				gemPrize.Amount = buildingEvolution[i, 1];
				totalP += gemPrize.Probability;
				this.GemProbabilities[i] = gemPrize;
			}
		}
	}
}
