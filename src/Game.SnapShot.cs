using System.Collections.Generic;

public partial class Game
{
    public partial struct SnapShot
    {
        /// <summary>
        /// Breadth-first search from the board of g, one layer at a time with step, down to the last layer it
        /// completes. Like SmartShuffle it stops once about 2000 ms have gone; a layer is stepped a hundred states
        /// at a time, so that one big layer of a wide board cannot run past that. The moves from the board to a
        /// state of that layer fill the two lists in playing order, so playing them forward scrambles the board
        /// and undoing them backward solves it.
        /// </summary>
        public static void howLong(Game g, List<int> solution_color, List<int> solution_direction)
        {
            SnapShot start = new SnapShot(g);
            Dictionary<SnapShot, DicoPath> known = new Dictionary<SnapShot, DicoPath>(g);
            Dictionary<SnapShot, DicoPath> current = new Dictionary<SnapShot, DicoPath>(g);
            known.Add(start, new DicoPath());
            current.Add(start, new DicoPath());

            System.DateTime begin = System.DateTime.Now;
            bool late = false;
            Dictionary<SnapShot, DicoPath> last = current;
            while (current.Count > 0 && !late)
            {
                last = current;
                current = new Dictionary<SnapShot, DicoPath>(g);
                List<SnapShot> layer = new List<SnapShot>(last.Keys);
                for (int i = 0; i < layer.Count && !late; i += 100)
                {
                    Dictionary<SnapShot, DicoPath> part = new Dictionary<SnapShot, DicoPath>(g);
                    for (int j = i; j < layer.Count && j < i + 100; j++)
                        part.Add(layer[j], last[layer[j]]);
                    foreach (KeyValuePair<SnapShot, DicoPath> next in step(part, g.countColors, known))
                        current.Add(next.Key, next.Value);
                    late = (System.DateTime.Now - begin).TotalMilliseconds > 2000;
                }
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
