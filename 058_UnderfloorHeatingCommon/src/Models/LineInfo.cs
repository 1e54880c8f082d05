using MathNet.Spatial.Euclidean;

namespace UnderfloorHeating.Common.Models
{
    /// <summary>
    /// Класс, в котором хранится линия, её направление и вспомогательные поля
    /// </summary>
    public class LineInfo
    {
        #region Public Properties

        /// <summary>
        /// Собственно линия
        /// </summary>
        public Line2D Line { get; set; }

        /// <summary>
        /// Направление линии
        /// </summary>
        public Vector2D Dir { get; set; }

        #endregion
    }
}
