/*
 * Parses one comma-separated address string into street, city and state, and IsCorrect reports
 * whether all three were filled. Parsing happens once, in the constructor, and the public fields
 * can be changed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace obriLix.Business.Addresses
{
    public class Address
    {
        public string Street = "";
        public string City = "";
        public string State = "";

        public Address(string address)
        {
            if (!string.IsNullOrEmpty(address))
            {
                List<string> fields = address.Split(",".ToCharArray()).ToList();
                // With fewer than three comma-separated parts all fields stay empty, so IsCorrect
                // is false. Parts after the third are ignored.
                if (fields.Count >= 3)
                {
                    Street = fields[0].Trim();
                    City = fields[1].Trim();

                    // The third part is trimmed before it is split on spaces, so "1 Main St,
                    // Springfield, IL 62701" yields State "IL" rather than an empty leading word.
                    string state = fields[2].Trim();
                    List<string> stateWords = state.Split(" ".ToCharArray()).ToList();
                    if (stateWords.Count > 0)
                    {
                        State = stateWords[0].Trim();
                    }
                }
            }
        }

        public bool IsCorrect
        {
            get
            {
                return !string.IsNullOrEmpty(Street) && !string.IsNullOrEmpty(City) && !string.IsNullOrEmpty(State);
            }
        }
    }
}
