using System.Collections.Generic;
using System.Collections.ObjectModel;
using CalreRel.Core.Models.CountDown;
using CalreRel.Core.Models.Events;
using CalreRel.Core.Models.News;
using CalreRel.Core.Models.UserResult;
using LiteDB;

namespace CalreRel.Core.Models.HomePage
{
    /// <summary>
    /// One section of the home page, as the server lists them; HomePageItemType says which of the
    /// lists it fills and Name is the section's heading. The items are cached in LiteDB, one per
    /// type.
    /// </summary>
    public class HomePageItem
    {
        [BsonId]
        public HomePageItemType HomePageItemType { get; set; }

        public string Name { get; set; }

        public List<SliderModel> Sliders { get; set; }

        public List<NewsModel> News { get; set; }

        public List<Countdown> Counter { get; set; }

        public ObservableCollection<UserEvent> UserEvents { get; set; }

        public ObservableCollection<UserExamResult> UserExamResults { get; set; }
    }
}
