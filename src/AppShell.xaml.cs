/*
 * Shell that App shows once a token and id are stored; its layout comes from XAML.
 */
namespace PetHealthManager;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
    }
}
