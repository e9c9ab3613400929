using CommunityToolkit.Maui;

namespace PetHealthManager
{
    public static class MauiProgram
    {
        /// <summary>
        /// The app's start, called by the platform code of the device.
        /// </summary>
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .UseMauiCommunityToolkit();

            return builder.Build();
        }
    }
}
