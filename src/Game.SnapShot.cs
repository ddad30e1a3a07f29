using System.Collections.Generic;

public partial class Game
{
    public partial struct SnapShot
    {
        /// <summary>
        /// Breadth-first search from the board of g, one layer at a time with step, down to the last layer it
        /// reaches. The moves from the board to a state of that layer fill the two lists in playing order, so
        /// playing them forward scrambles the board and undoing them backward solves it.
        /// </summary>
        public static void howLong(Game g, List<int> solution_color, List<int> solution_direction)
        {
            SnapShot start = new SnapShot(g);
            Dictionary<SnapShot, DicoPath> known = new Dictionary<SnapShot, DicoPath>(g);
            Dictionary<SnapShot, DicoPath> current = new Dictionary<SnapShot, DicoPath>(g);
            known.Add(start, new DicoPath());
            current.Add(start, new DicoPath());

            Dictionary<SnapShot, DicoPath> last = current;
            while (current.Count > 0)
            {
                last = current;
                current = step(current, g.countColors, known);
            }

            // follow the back-pointers from one state of the last layer up to the board
            IEnumerator<SnapShot> farthest = last.Keys.GetEnumerator();
            farthest.MoveNext();
            for (SnapShot s = farthest.Current; !g.Equals(s, start); s = known[s].papa)
            {
                solution_color.Insert(0, known[s].color);
                solution_direction.Insert(0, known[s].direction);
            }
        }
    }
}
