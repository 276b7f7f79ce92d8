/*
 * An A* node that carries a grid position and a query id; construction sets them to (0,0) and 0.
 */
using JALVEDOR.AI;
using JALVEDOR.CCMafia.Buildings;

namespace JALVEDOR.CCMafia.AI
{
    public class NavGridAStarNode : AStarNode
    {
        public NavGridAStarNode()
        {
            QueryId = 0;
            MapNode = new Point2D(0, 0);
        }

        public Point2D MapNode
        {
            get; set;
        }

        public uint QueryId
        {
            get; set;
        }
    }
}
