// A stand-in for the app maker's framework (dalvetec.shared.xapps), written from its callers in
// src/ZenbeFen: the base of the app's view models.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace dalvetec.shared.xapps
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected void RaisePropertyChangedByName(string propertyName) => RaisePropertyChanged(propertyName);
    }
}
