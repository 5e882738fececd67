/*
 * Holds two strings together as one value, set through the constructor.
 */
namespace GameStateManagement
{
    internal struct StringPair
    {
        public string s1;
        public string s2;

        public StringPair(string s1, string s2)
        {
            this.s1 = s1;
            this.s2 = s2;
        }
    }
}
