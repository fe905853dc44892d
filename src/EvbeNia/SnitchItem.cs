/*
 * Item subclass built through the empty base constructor, so it gets no sprite.
 */
using EvbeNia;
using UnityEngine;

namespace EvbeNia
{
    public class SnitchItem : Item
    {

        public SnitchItem() : base()
        {
            

        }

                    
    }
}
