/*
 * Generic envelope that pairs a Token and a Classname with a typed Data payload. DataA and DataB
 * are small payloads whose constructors preset fixed values, such as number 17.
 */
namespace Seltefen.Base.Models.Transfer
{
    public class Transfer<T>
    {
        public string Token { get; set; }
        public T Data { get; set; }
        public string Classname = "";
    }

    public class DataA
    {
        public string wum { get; set; }
        public DataA()
        {
            this.wum = "ich bin ein öäü";
        }
    }

    public class DataB
    {
        public int number { get; set; }
        public DataB()
        {
            this.number = 17;
        }
    }
}
