/*
 * Contract for a trend view: zoom to a value range, set the time window in seconds, and expose its
 * entities, the keys still lacking entities, a name, a number and an item count.
 */
namespace TalbeNia.Shared
{
    public interface ITrendView
    {
        void Zoom(double minValue, double maxValue);
        void SetTimeLength(int second);

        NotificationCollection<GadgetEntity> GadgetEntities
        {
            get;
        }
        NotificationCollection<DisplayKEY> KeysOfNotGeneratedGadgetEntity
        {
            get;
        }
        string Name
        {
            get;
            set;
        }
        int Number
        {
            get;
            set;
        }
        int ItemCount
        {
            get;
        }
    }
}
