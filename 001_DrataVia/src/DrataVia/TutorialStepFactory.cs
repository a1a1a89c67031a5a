/*
 * Maps a tutorial step enum value to a new step object. Each call builds a fresh instance, so
 * callers share no step state through this factory. Undefined yields null and any value without a
 * case throws, so a new step enum member needs a matching case here before Create can accept it.
 */
using System;

namespace DrataVia
{
    /// <summary>
    /// Has no fields, so one instance can serve any number of Create calls.
    /// </summary>
    public class TutorialStepFactory
    {
        public ITutorialStep Create(TutorialEnums en)
        {
            // Values step_1 to step_35 map one-to-one onto the classes of the same number; the
            // blank lines only group cases.
            switch (en)
            {
                case TutorialEnums.step_1: return new TutorialStep1();
                case TutorialEnums.step_2: return new TutorialStep2();
                case TutorialEnums.step_3: return new TutorialStep3();
                        
                case TutorialEnums.step_4: return new TutorialStep4();
                case TutorialEnums.step_5: return new TutorialStep5();
                case TutorialEnums.step_6: return new TutorialStep6();
                        
                case TutorialEnums.step_7: return new TutorialStep7();
                case TutorialEnums.step_8: return new TutorialStep8();
                        
                case TutorialEnums.step_9: return new TutorialStep9();
                case TutorialEnums.step_10: return new TutorialStep10();
                        
                case TutorialEnums.step_11: return new TutorialStep11();
                case TutorialEnums.step_12: return new TutorialStep12();
                        
                case TutorialEnums.step_13: return new TutorialStep13();
                case TutorialEnums.step_14: return new TutorialStep14();
                case TutorialEnums.step_15: return new TutorialStep15();
                        
                case TutorialEnums.step_16: return new TutorialStep16();
                case TutorialEnums.step_17: return new TutorialStep17();
                case TutorialEnums.step_18: return new TutorialStep18();
                        
                case TutorialEnums.step_19: return new TutorialStep19();
                case TutorialEnums.step_20: return new TutorialStep20();
                        
                case TutorialEnums.step_21: return new TutorialStep21();
                case TutorialEnums.step_22: return new TutorialStep22();
                case TutorialEnums.step_23: return new TutorialStep23();
                case TutorialEnums.step_24: return new TutorialStep24();
                case TutorialEnums.step_25: return new TutorialStep25();
                case TutorialEnums.step_26: return new TutorialStep26();
                        
                case TutorialEnums.step_27: return new TutorialStep27();
                case TutorialEnums.step_28: return new TutorialStep28();
                        
                case TutorialEnums.step_29: return new TutorialStep29();
                case TutorialEnums.step_30: return new TutorialStep30();
                case TutorialEnums.step_31: return new TutorialStep31();
                case TutorialEnums.step_32: return new TutorialStep32();
                case TutorialEnums.step_33: return new TutorialStep33();
                case TutorialEnums.step_34: return new TutorialStep34();
                case TutorialEnums.step_35: return new TutorialStep35();
                        
                // Null is a valid result here, so callers must check for it before using the step.
                case TutorialEnums.Undefined: return null;
            }

            // Reached by any enum value not listed, including an int cast to TutorialEnums; the
            // message is 'Wrong type ' followed by the value's name or number.
            throw new Exception("Wrong type " + en);
        }
    }
}
