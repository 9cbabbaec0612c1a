using System.Threading.Tasks;

namespace Zensatec.ClientModel
{
    /// <summary>
    /// A job the command manager runs in the background at start.
    /// </summary>
    public interface IBackgroundCommand
    {
        string Name { get; }

        Task Execute(object parameter = null);

        Task<bool> CanExecute(object parameter = null);
    }
}
