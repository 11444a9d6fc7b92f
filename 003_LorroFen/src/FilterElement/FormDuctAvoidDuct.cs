namespace FilterElement
{
    public partial class FormDuctAvoidDuct : System.Windows.Forms.Form
    {
    }
}
