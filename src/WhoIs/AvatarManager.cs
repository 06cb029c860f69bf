/*
 * Returns the avatars from the injected settings, sorted by their order value, as a new list on
 * each call; AvatarPanel turns that list into picker items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;

namespace Template.WhoIs
{
    /// <summary>
    /// The avatars a new player can choose from, in their order.
    /// </summary>
    public class AvatarManager
    {
        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public AvatarOptions avatarOptions = new AvatarOptions();
        }

        Settings settings;

        [Inject]
        public void Construct(Settings settings)
        {
            this.settings = settings;
        }

        public List<AvatarOptions.Avatar> ReturnAvatars()
        {
            // OrderBy is a stable sort, so avatars with equal order keep their settings order; for
            // example, orders 2, 1, 1 come out as the two 1s in their listed order, then the 2.
            return settings.avatarOptions.avatars.OrderBy(avatar => avatar.order).ToList();
        }
    }
}
