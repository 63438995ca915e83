namespace BRINOFEN.Base.Views.Auxiliary.Cpd
{
    // The article's test: GenericFormPage's layout over the test's questions (registered with GenericFormPageViewModel).
    public class McqPage : GenericFormPage
    {
    }
}
