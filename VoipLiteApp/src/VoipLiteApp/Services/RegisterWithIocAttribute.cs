/*
 * Carries an InstanceMode value for a class; it can be applied once per class and is not
 * inherited.
 */
namespace VoipLiteApp.Services
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class RegisterWithIocAttribute : Attribute
    {
        public InstanceMode Mode { get; set; }

        public RegisterWithIocAttribute(InstanceMode mode)
        {
            Mode = mode;
        }
    }
}
