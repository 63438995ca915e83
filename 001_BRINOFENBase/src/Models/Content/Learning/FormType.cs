/*
 * Form kinds; since no values are given, MCQ is 0 and PeerDiscussion is 4.
 */
namespace BRINOFEN.Base.Models.Content.Learning
{
    public enum FormType
    {
        MCQ,
        ReflectiveAccount,
        UnplannedLearning,
        PlannedLearning,
        PeerDiscussion
    }
}
