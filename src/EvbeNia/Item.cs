/*
 * Holds an item's type, state and sprite. The typed constructor takes the sprite at the type's
 * index in ItemSprites.ItemSpriteList, so ItemSprites.Init must have run and the sprite order must
 * match ItemType.
 */
using UnityEngine;

namespace EvbeNia
{
    public class Item
    {
        private ItemType type;
        protected ItemState state;
        protected Sprite sprite;

        public Item(ItemType _type, ItemState _state)
        {
            type = _type;
            state = _state;
            sprite = ItemSprites.ItemSpriteList[(int)_type];
        }

        /// <summary>
        /// Leaves the type at the enum default and the sprite null.
        /// </summary>
        public Item()
        {
        }

        public ItemType Type
        {
            get
            {
                return type;
            }

            // Changing the type later does not update the sprite.
            set
            {
                type = value;
            }
        }

        public Sprite Sprite
        {
            get
            {
                return sprite;
            }

            set
            {
                sprite = value;
            }
        }

        public ItemState State
        {
            get
            {
                return state;
            }

            set
            {
                state = value;
            }
        }
    }
}
