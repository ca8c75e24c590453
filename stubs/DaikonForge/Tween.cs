// Stand-in for the DaikonForge tween components: a tween waits StartDelay after Play, moves from
// StartValue to EndValue over Duration on the stand-in's frame loop, writes the value to the
// member of the target that the scene names, then raises TweenCompleted; a group completes when
// all its tweens have.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace DaikonForge.Tween
{
    public enum TweenState { Stopped, Playing }
}

namespace DaikonForge.Tween.Components
{
    using DaikonForge.Tween;

    public delegate void TweenComponentNotification(TweenPlayableComponent sender);

    public abstract class TweenPlayableComponent : MonoBehaviour
    {
        public event TweenComponentNotification TweenCompleted;
        public float StartDelay;
        public TweenState State { get; protected set; }
        public abstract void Play();
        public virtual void Stop() { State = TweenState.Stopped; }
        protected void Complete()
        {
            State = TweenState.Stopped;
            if (TweenCompleted != null) TweenCompleted(this);
        }
    }

    public abstract class TweenPropertyComponent<T> : TweenPlayableComponent
    {
        /// <summary>What the scene names: the object and its field or property that the value goes to.</summary>
        public UnityEngine.Object Target;
        public string MemberName;
        public T StartValue;
        public T EndValue;
        public float Duration = 1f;
        float mStartTime;

        public override void Play()
        {
            State = TweenState.Playing;
            mStartTime = Time.time + StartDelay;
        }

        protected abstract T Lerp(T a, T b, float t);

        void Update()
        {
            if (State != TweenState.Playing || Time.time < mStartTime) return;
            float t = Duration <= 0 ? 1f : Mathf.Clamp01((Time.time - mStartTime) / Duration);
            Write(Lerp(StartValue, EndValue, t));
            if (t >= 1f) Complete();
        }

        void Write(T value)
        {
            if (Target == null || string.IsNullOrEmpty(MemberName)) return;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var type = Target.GetType();
            var field = type.GetField(MemberName, flags);
            object boxed = value;
            if (field != null) { field.SetValue(Target, Convert(boxed, field.FieldType)); return; }
            var prop = type.GetProperty(MemberName, flags);
            if (prop != null) prop.SetValue(Target, Convert(boxed, prop.PropertyType));
        }

        static object Convert(object value, Type to)
        {
            if (value is Vector2 v2 && to == typeof(Vector3)) return (Vector3)v2;
            if (value is Vector3 v3 && to == typeof(Vector2)) return (Vector2)v3;
            return value;
        }
    }

    public class TweenFloatProperty : TweenPropertyComponent<float>
    {
        protected override float Lerp(float a, float b, float t) { return a + (b - a) * t; }
    }

    public class TweenVector2Property : TweenPropertyComponent<Vector2>
    {
        protected override Vector2 Lerp(Vector2 a, Vector2 b, float t) { return Vector2.Lerp(a, b, t); }
    }

    public class TweenVector3Property : TweenPropertyComponent<Vector3>
    {
        protected override Vector3 Lerp(Vector3 a, Vector3 b, float t) { return Vector3.Lerp(a, b, t); }
    }

    public class TweenComponentGroup : TweenPlayableComponent
    {
        public List<TweenPlayableComponent> Tweens = new List<TweenPlayableComponent>();
        int mRunning;

        public override void Play()
        {
            State = TweenState.Playing;
            mRunning = Tweens.Count;
            foreach (var tween in Tweens)
            {
                tween.TweenCompleted -= OnTweenCompleted;
                tween.TweenCompleted += OnTweenCompleted;
                tween.Play();
            }
        }

        void OnTweenCompleted(TweenPlayableComponent sender)
        {
            if (State == TweenState.Playing && --mRunning <= 0) Complete();
        }

        void Update()
        {
            if (State == TweenState.Playing && Tweens.Count == 0) Complete();
        }
    }
}
