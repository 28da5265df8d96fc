/*
 * Reads JSON for the IDiaryEntry interface into the matching concrete diary class. ReadJson loads
 * the object, maps its Type string to a DiaryEntryType, builds an empty instance through
 * CreateEntryOfType, and has the serializer fill that instance from the same JSON. Writing is
 * switched off, so default serialization applies.
 */
using Capture.Mobile.Shared.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Capture.Mobile.Shared.ReadModels
{
    public class DiaryEntryJsonConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanRead => true;

        public override bool CanConvert(Type objectType)
        {
            // Only the exact interface type matches. Asking for a concrete class such as
            // DiaryFoodEntry bypasses this converter.
            return objectType == typeof(IDiaryEntry);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new InvalidOperationException("Use default serialization.");
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Loading into a JObject buffers the whole entry, so Type can be read before any
            // instance exists. rawEntry.CreateReader then replays that buffer for Populate.
            var rawEntry = JObject.Load(reader);
            // The key is the literal property name Type. For example, "Type": "Sleep" gives a
            // DiarySleepEntry, while "sleep" fails the case-sensitive parse.
            var type = rawEntry.Value<string>(nameof(DiaryEntryBase.Type));
            // A missing or unknown Type string fails TryParse, so such entries read as general entries.
            DiaryEntryType entryType;
            if (!Enum.TryParse(type, out entryType))
                entryType = DiaryEntryType.General;
            var entry = this.CreateEntryOfType(entryType);
            serializer.Populate(rawEntry.CreateReader(), entry);
            return entry;
        }

        private IDiaryEntry CreateEntryOfType(DiaryEntryType entryType)
        {
            switch (entryType)
            {
                case DiaryEntryType.General:
                    return new DiaryGeneralEntry();
                case DiaryEntryType.Arrival:
                    return new DiaryArrivalEntry();
                case DiaryEntryType.Departure:
                    return new DiaryDepartureEntry();
                case DiaryEntryType.Food:
                    return new DiaryFoodEntry();
                case DiaryEntryType.Sleep:
                    return new DiarySleepEntry();
                case DiaryEntryType.Nappy:
                    return new DiaryNappyEntry();
                // Any enum value with no case here reads as a general entry.
                default:
                    return new DiaryGeneralEntry();
            }
        }
    }
}
