/*
 * Carries a scenario's name, content text and ScenarioType, plus two separate integers,
 * ActiveVersion and Version.
 */
using Ghost.Core.Enums;
using System;

namespace Ghost.Model.Robot
{
    public class ScenarioModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        public ScenarioType ScenarioType { get; set; }
        public int ActiveVersion { get; set; }
        public int Version { get; set; }
    }
}
