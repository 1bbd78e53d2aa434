namespace Zalleren.Net2.Utils
{
    internal class Module
    {
        /// <summary>
        /// Returns the integer itself. 
        /// </summary>
        /// <param name="b">The int to return.</param>
        /// <returns>b. The int that was passed in.</returns>
        public static int __switch(int b)
        {
            // No check or conversion applies, so negatives and zero pass through too.
            return b;
        }
    }
}
