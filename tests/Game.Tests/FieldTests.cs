/*
 * Checks the field data system in two ways: how a complex number field is built from its stored
 * components, and how an effector setting writes a component only while its condition holds. Both
 * tests read values through a small context, so values put into its storage or effectors added to
 * its source list are what GetValue composes.
 */
using System.Collections.Generic;
using Utility.DataSystem;
using Utility.DataSystem.Attributes;
using Xunit;

namespace Game.Tests
{
    [FieldEnum(prefix = "Test/")]
    public enum F_Test
    {
        [Number("攻击", 0), ComplexNumber] Test_Attack = 0,
        [Number("等级", 0)] Test_Level = 1,
    }

    public class FieldTests
    {
        /// <summary>
        /// Adds its own storage and source list after the base sources, so tests can set keys such
        /// as Test_Attack@Base directly and register effector settings.
        /// </summary>
        private class TestContext : DataFieldContext
        {
            public readonly DataStorage storage = new DataStorage();
            public readonly List<IFieldSource> sources = new List<IFieldSource>();

            protected override void CollectFieldSources(FieldSources fieldSources)
            {
                base.CollectFieldSources(fieldSources);
                fieldSources.Add(storage);
                fieldSources.Add(sources);
            }
        }

        [Fact]
        public void ComplexNumberIsComposedFromItsComponents()
        {
            var context = new TestContext();
            context.storage["Test_Attack@Base"] = 10;
            context.storage["Test_Attack@AdditionalRatio"] = 0.5m;
            context.storage["Test_Attack@AdditionalFixed"] = 2;
            context.storage["Test_Attack@IndieMultiplier"] = 2;
            context.storage["Test_Attack@IndieAdditional"] = 1;
            // ((0.5 + 1) * 10 + 2) * 2 + 1
            Assert.Equal(35m, context.GetValue("Test_Attack").AsNumber());
            Assert.Equal(35m, context.GetValue("Test_Attack", FieldComponents.All).AsNumber());

            context.storage["Test_Attack@Override"] = 7;
            // An override is used only when asked for: the plain read still composes 35, and the
            // read with true returns the override, 7.
            Assert.Equal(35m, context.GetValue("Test_Attack").AsNumber());
            Assert.Equal(7m, context.GetValue("Test_Attack", true).AsNumber());
            // A field name missing from the enum makes GetValue throw, and Assert.Throws requires
            // exactly System.Exception.
            Assert.Throws<System.Exception>(() => context.GetValue("Test_Unknown"));
        }

        [Fact]
        public void EffectorAppliesItsFormulaOnlyWhileItsConditionHolds()
        {
            // Here a = Test_Level and b = Test_Attack@Base. With level 3 and base 10, a >= 2
            // holds, so AdditionalFixed = 3 * 5 + 10 = 25 and attack reads (0 + 1) * 10 + 25 = 35.
            var effectorObject = new EffectorSettingObject
            {
                variables = new List<string> { "Test_Level", "Test_Attack@Base" },
                conditions = new List<string> { "a >= 2" },
                fieldValues = new List<EffectorSettingObject.FieldValue>
                {
                    new EffectorSettingObject.FieldValue { fieldName = "Test_Attack@AdditionalFixed", expression = "a * 5 + b" },
                },
            };
            var context = new TestContext();
            context.sources.Add(effectorObject.GetSetting(true));
            context.storage["Test_Attack@Base"] = 10;
            context.storage["Test_Level@Base"] = 3;
            Assert.Equal(35m, context.GetValue("Test_Attack").AsNumber());

            context.storage["Test_Level@Base"] = 1;
            // Level 1 fails the condition, so attack falls back to its base of 10. Clear sits
            // between the storage change and the next read.
            context.Clear();
            Assert.Equal(10m, context.GetValue("Test_Attack").AsNumber());
        }
    }
}
