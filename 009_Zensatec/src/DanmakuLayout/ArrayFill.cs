namespace DanmakuLayout
{
    internal static class ArrayFill
    {
        /// <summary>
        /// Sets every slot to the value and returns the same array.
        /// </summary>
        public static T[] Fill<T>(T[] array, T value)
        {
            for (var i = 0; i < array.Length; i++)
                array[i] = value;
            return array;
        }
    }
}
