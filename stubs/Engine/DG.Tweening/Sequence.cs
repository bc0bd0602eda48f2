// Stands in for DOTween: the Sequence, a timeline of nested tweens, intervals and callbacks that it
// alone drives, and that can loop and be eased as a whole.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float start;
            public float end;
            public Tween tween;
            public TweenCallback callback;
        }

        private readonly List<Item> items = new List<Item>();
        private float lastInsert;
        private int currentLoop;
        private float current = -1f;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(lastInsert, t);
        }

        // A nested tween leaves the global list; its delay moves its place and infinite loops become one.
        public Sequence Insert(float atPosition, Tween t)
        {
            // Nothing is checked before nesting. DOTween instead refuses, with a logged warning, a
            // tween that is killed or already nested, or any addition once the sequence has
            // started, and leaves the sequence as it was.
            DOTween.Remove(t);
            t.parent = this;
            if (t.loops < 0)
            {
                t.loops = 1;
            }
            lastInsert = atPosition;
            float start = atPosition + t.delay;
            t.delay = 0f;
            Add(new Item { start = start, end = start + t.FullDuration, tween = t });
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            lastInsert = duration;
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            return InsertCallback(duration, callback);
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            lastInsert = atPosition;
            Add(new Item { start = atPosition, end = atPosition, callback = callback });
            return this;
        }

        private void Add(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].start > item.start)
            {
                i--;
            }
            items.Insert(i, item);
            duration = Math.Max(duration, item.end);
        }

        internal override bool Startup()
        {
            return true;
        }

        internal override bool Apply(int loop, float time, bool callbacks)
        {
            if (loop < currentLoop)
            {
                Rewind();
            }
            while (currentLoop < loop)
            {
                bool backwards = loopType == LoopType.Yoyo && currentLoop % 2 == 1;
                if (!Step(backwards ? 0f : duration, callbacks))
                {
                    return false;
                }
                if (Dead)
                {
                    return true;
                }
                currentLoop++;
                if (loopType != LoopType.Yoyo)
                {
                    RewindItems();
                    current = -1f;
                }
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                time = duration - time;
            }
            if (ease != Ease.Linear && duration > 0f)
            {
                time = duration * Evaluate(ease, time / duration, overshoot);
            }
            return Step(time, callbacks);
        }

        // Moves the timeline from the current time to the given one. Going forward, items run in
        // order of their start and a callback fires when the time passes it (one at the very start
        // fires too); going backward (Yoyo), in reverse.
        private bool Step(float to, bool callbacks)
        {
            float from = current;
            current = to;
            bool forward = to >= from;
            for (int n = 0; n < items.Count; n++)
            {
                Item item = items[forward ? n : items.Count - 1 - n];
                if (item.callback != null)
                {
                    bool passed = forward ? item.start > from && item.start <= to : item.start >= to && item.start < from;
                    if (passed && callbacks)
                    {
                        Fire(item.callback);
                    }
                }
                else
                {
                    bool touched = forward ? item.start <= to && item.end > from : item.start < from && item.end >= to;
                    if (touched && !item.tween.Goto(Math.Max(to - item.start, 0f), callbacks))
                    {
                        return false;
                    }
                }
                if (Dead)
                {
                    return true;
                }
            }
            return true;
        }

        internal override void Rewind()
        {
            RewindItems();
            currentLoop = 0;
            current = -1f;
            completed = false;
        }

        private void RewindItems()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].tween?.Rewind();
            }
        }

        internal override void DespawnNested()
        {
            foreach (Item item in items)
            {
                item.tween?.Despawn();
            }
        }
    }
}
