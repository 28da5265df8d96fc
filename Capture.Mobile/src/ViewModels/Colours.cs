/*
 * Maps an index to one of ten fixed hex colour strings held in a static table.
 */
using System;

namespace Capture.Mobile.ViewModels
{
    public static class Colours
    {
        static readonly string[] _colours = new [] { "#C5C700", "#13A538", "#00AEA5", "#00A4E0", "#6B3E91", "#971B81", "#E6007E", "#BF0059", "#E84621", "#F39200" };
        public static string Select(int index)
        {
            // Bounds match the table's ten entries, so 10 or -1 throws ArgumentException rather
            // than reaching the array.
            if(index < 0 || index > 9)
            {
                throw new ArgumentException("Enter an integer between 0 and 9");
            }

            return _colours[index];
        }
    }
}
