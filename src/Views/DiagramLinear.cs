using Microsoft.Maui.Controls.Shapes;

namespace PetHealthManager.Views
{
    /// <summary>
    /// Line chart of the weights: the values are drawn in order as one line scaled between their
    /// min and max.
    /// </summary>
    public class DiagramLinear : ContentView
    {
        private List<DiaValue> values = new List<DiaValue>();
        private Polyline line = new Polyline { Stroke = Colors.White, StrokeThickness = 2, Aspect = Stretch.Fill };

        public DiagramLinear()
        {
            HeightRequest = 200;
            Content = line;
        }

        public void UpdateDiagram(List<DiaValue> newValues)
        {
            values = newValues;
            var minmax = GetMinMaxInt();
            double range = Math.Max(1, minmax.Item1 - minmax.Item2);
            PointCollection points = new PointCollection();
            for (int i = 0; i < values.Count; i++)
            {
                points.Add(new Point(i, (minmax.Item1 - values[i].Value) / range * 100));
            }
            line.Points = points;
        }

        /// <summary>
        /// (max, min) of the values shown; (0, 0) without values.
        /// </summary>
        public (int, int) GetMinMaxInt()
        {
            if (values.Count == 0)
            {
                return (0, 0);
            }
            return (values.Max(v => v.Value), values.Min(v => v.Value));
        }
    }
}
