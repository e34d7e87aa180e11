/*
 * Parses a dotted setting string of the form Type.SubType.Priority, with optional MinThumbsUp and
 * MaxThumbsUp segments, into typed properties. The constructor throws ArgumentException for blank
 * input, for fewer than three segments, or for a Type or SubType that is not an integer.
 */
using System;

namespace Braroro.Elvovia.TC.Omnia.WazeAdapter.Waze.Mapping
{
    public class TypeResolver 
    {
        public int Type { get; set; }
        public int SubType { get; set; }
        public string Priority { get; set; }
        public int MaxThumbsUp { get; set; }
        public int MinThumbsUp { get; set; }

        public TypeResolver(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            { 
                throw new ArgumentException(
                    "'value' cannot be null or whitespace.", 
                    nameof(value)); 
            }

            // Empty segments are kept, so each value stays at its fixed position.
            var items = value.Split(
                ".",
                StringSplitOptions.None);
            if (items.Length < 3)
            { 
                throw new ArgumentException(
                    "'value' invalid Length value " + value + 
                    " for 'Type.Subtype.Priority'", nameof(value)); 
            }
            if (!Int32.TryParse(items[0], out int type))
            { 
                throw new ArgumentException(
                    "'value' invalid value " + items[0] + 
                    " for Type.", nameof(value)); 
            }
            Type = type;

            if (!Int32.TryParse(items[1], out int subType))
            { 
                throw new ArgumentException(
                    "'value' invalid value " + items[1] + 
                    " for SubType.", nameof(value));
            }
            SubType = subType;
            // Priority is kept as raw text with no check, so "1.2." yields an empty Priority.
            Priority = items[2];
            // Missing or non-numeric thumbs-up segments silently become 0, and segments past the
            // fifth are ignored, so "3.5.P.2.x" gives MinThumbsUp 2 and MaxThumbsUp 0.
            MinThumbsUp = items.Length >= 4 && Int32.TryParse(
                items[3], 
                out int minThumbsUp) ? minThumbsUp : 0;
            MaxThumbsUp = items.Length >= 5 && Int32.TryParse(
                items[4], 
                out int maxThumbsUp) ? maxThumbsUp: 0;
        }
    }
}
