/*
 * Counts login attempts under a string Key and records the attempt time.
 */
using System;

namespace Ghost.Model.Security
{
    public class LoginAttemptModel
    {
        public string Key { get; set; }

        public int AttemptCount { get; set; }

        public DateTime AttemptTime { get; set; }
    }
}
