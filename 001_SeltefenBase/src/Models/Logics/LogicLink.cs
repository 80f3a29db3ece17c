/*
 * One edge of a logic graph: the LogicID it belongs to, plus the operator, connector and
 * sub-connector at each end.
 */
namespace Seltefen.Base.Models.Logics
{
    public class LogicLink
    {
        public long LogicID { get; set; }
        public string fromOperator { get; set; }
        public string fromConnector { get; set; }
        public string fromSubConnector { get; set; }
        public string toOperator { get; set; }
        public string toConnector { get; set; }
        public string toSubConnector { get; set; }
    }
}
