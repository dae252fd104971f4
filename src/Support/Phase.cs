/*
 * Defines nine phase values with implicit underlying integers from 0 (Step1) through 8 (Step9).
 */
namespace Support
{
    public enum Phase
    {
        Step1,
        Step2,
        Step3,
        Step4,
        Step5,
        Step6,
        Step7,
        Step8,
        Step9
    }
}
