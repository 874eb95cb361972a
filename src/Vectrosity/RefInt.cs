namespace Vectrosity
{
    //sharing integer among classes to pass (object by reference) this value to functions that update it
    public class RefInt
    {
        /// <summary>
        /// Callers holding the same instance see each other's updates.
        /// </summary>
        public int i;

        //constructor with int that assigns this int
        public RefInt(int value)
        {
            i = value;
        }
    }
}
