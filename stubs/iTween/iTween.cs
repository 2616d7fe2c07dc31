// Stand-in for iTween (the iTween tweening plug-in). Each tween is an iTween component added to the
// tweened object: its Update moves, scales, punches or counts a value over "time" (after "delay"),
// eased by "easetype", and calls "onupdate"/"oncomplete" by SendMessage on their targets (the tweened
// object unless "onupdatetarget"/"oncompletetarget" is given), or invokes them when they are
// delegates. Keys are read in any case, numbers as floats. A path is followed node to node in
// straight lines; punches swing out towards "amount" and settle back.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad,
        easeOutQuad,
        easeInOutQuad,
        easeInOutCubic,
        easeOutExpo,
        easeInCirc,
        easeOutBounce,
        easeInOutBounce,
        linear
    }

    public enum LoopType
    {
        none,
        pingPong
    }

    public delegate float EasingFunction(float start, float end, float value);

    enum Kind
    {
        Move,
        Scale,
        PunchPosition,
        PunchScale,
        Value
    }

    Hashtable _args;
    Kind _kind;
    string _method;
    bool _running;
    bool _started;
    bool _paused;
    float _delay;
    float _time;
    float _elapsed;
    EasingFunction _ease;
    Vector4 _from;
    Vector4 _to;
    Vector3[] _path;

    #region Tweens

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move, "to");
    }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move, "by");
    }

    public static void MoveFrom(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move, "from");
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        ScaleTo(target, Hash("scale", scale, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Scale, "to");
    }

    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Scale, "from");
    }

    public static void PunchPosition(GameObject target, Vector3 amount, float time)
    {
        PunchPosition(target, Hash("amount", amount, "time", time));
    }

    public static void PunchPosition(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.PunchPosition, "by");
    }

    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        PunchScale(target, Hash("amount", amount, "time", time));
    }

    public static void PunchScale(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.PunchScale, "by");
    }

    /// <summary>Counts from "from" to "to" (numbers, Color or Vector3), sending each value to "onupdate".</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Value, "to");
    }

    /// <summary>The plug-in prepares the object here; the stand-in has nothing to prepare.</summary>
    public static void Init(GameObject target)
    {
    }

    /// <summary>Ends the object's tweens where they are, without their oncomplete.</summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.End();
        }
    }

    /// <summary>Ends the object's tweens of one type ("value", "move", "scale", "punch"), as Stop does.</summary>
    public static void Stop(GameObject target, string type)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            // Only a prefix of the kind's name matches here, so "move" or "punch" work but a type
            // joined with its method such as "moveto" ends nothing, whereas iTween compares the
            // given text against its tween's type and method joined.
            if (tween._kind.ToString().StartsWith(type, StringComparison.OrdinalIgnoreCase))
            {
                tween.End();
            }
        }
    }

    public static void Pause()
    {
        foreach (iTween tween in FindObjectsOfType<iTween>())
        {
            tween._paused = true;
        }
    }

    public static void Resume()
    {
        foreach (iTween tween in FindObjectsOfType<iTween>())
        {
            tween._paused = false;
        }
    }

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hashTable = new Hashtable();
        // An odd trailing argument is silently dropped here; iTween's Hash logs an error and
        // returns null when it gets an odd number of arguments.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hashTable[args[i]] = args[i + 1];
        }
        return hashTable;
    }

    /// <summary>
    /// A new move, scale or punch replaces the one of its kind running on the object; values run
    /// side by side.
    /// </summary>
    static void Launch(GameObject target, Hashtable args, Kind kind, string method)
    {
        Hashtable clean = new Hashtable();
        foreach (DictionaryEntry entry in args)
        {
            clean[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
        }
        foreach (iTween running in target.GetComponents<iTween>())
        {
            if (running._running && running._kind == kind && kind != Kind.Value)
            {
                running.End();
            }
        }
        iTween tween = target.AddComponent<iTween>();
        tween._args = clean;
        tween._kind = kind;
        tween._method = method;
        tween._running = true;
        tween._delay = Number(clean["delay"], 0f);
        tween._time = Number(clean["time"], -1f);
        // Only an EaseType value works here: an ease name given as a string fails this cast and
        // throws, while iTween also accepts ease names as strings; likewise a "looptype" string
        // makes the pingPong check in Update fail silently, so the tween doesn't loop.
        tween._ease = GetEasingFunction(clean.Contains("easetype") ? (EaseType)clean["easetype"] : EaseType.easeOutExpo);
        if (method == "from")
        {
            tween.Begin();
            tween.Apply(0f);
        }
    }

    static float Number(object value, float otherwise)
    {
        return value == null ? otherwise : Convert.ToSingle(value);
    }

    #endregion

    #region Running

    void Update()
    {
        if (!_running)
        {
            Destroy(this);
            return;
        }
        if (_paused)
        {
            return;
        }
        float deltaTime = (bool)(_args["ignoretimescale"] ?? false) ? Time.unscaledDeltaTime : Time.deltaTime;
        if (_delay > 0f)
        {
            _delay -= deltaTime;
            return;
        }
        if (!_started)
        {
            Begin();
        }
        else
        {
            _elapsed += deltaTime;
        }
        float percent = _time > 0f ? Mathf.Clamp01(_elapsed / _time) : 1f;
        Apply(percent);
        if (percent < 1f)
        {
            return;
        }
        if ((_args["looptype"] as LoopType?) == LoopType.pingPong)
        {
            Vector4 turn = _from;
            _from = _to;
            _to = turn;
            _elapsed = 0f;
            return;
        }
        End();
        Callback("oncomplete", _args["oncompleteparams"]);
    }

    /// <summary>Takes the start and end values (for a "from" tween, at launch; else when it starts).</summary>
    void Begin()
    {
        _started = true;
        Vector3 current = Current();
        switch (_kind)
        {
            case Kind.Value:
                _from = ToVector(_args["from"]);
                _to = ToVector(_args["to"]);
                break;
            case Kind.Move:
            case Kind.Scale:
                _from = ToVector(current);
                _to = ToVector(_method == "by" ? current + Goal("amount", Vector3.zero) : Goal(_kind == Kind.Move ? "position" : "scale", current));
                break;
            default:
                _from = ToVector(current);
                _to = ToVector(Goal("amount", Vector3.zero));
                break;
        }
        if (_method == "from")
        {
            Vector4 start = _to;
            _to = _from;
            _from = start;
        }
        _path = _args["path"] as Vector3[];
        if (_time < 0f)
        {
            float speed = Number(_args["speed"], 0f);
            Vector4 d = new Vector4(_to.x - _from.x, _to.y - _from.y, _to.z - _from.z, _to.w - _from.w);
            _time = speed > 0f ? (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z + d.w * d.w) / speed : 1f;
        }
    }

    /// <summary>The argument's Vector3, with any "x", "y", "z" given on their own.</summary>
    Vector3 Goal(string key, Vector3 otherwise)
    {
        Vector3 goal = _args.Contains(key) ? (Vector3)_args[key] : otherwise;
        goal.x = Number(_args["x"], goal.x);
        goal.y = Number(_args["y"], goal.y);
        goal.z = Number(_args["z"], goal.z);
        return goal;
    }

    bool IsLocal
    {
        get { return _kind != Kind.Move || _method == "by" || (bool)(_args["islocal"] ?? false); }
    }

    Vector3 Current()
    {
        if (_kind == Kind.Scale || _kind == Kind.PunchScale)
        {
            return transform.localScale;
        }
        return IsLocal ? transform.localPosition : transform.position;
    }

    void Apply(float percent)
    {
        object value;
        if (_kind == Kind.PunchPosition || _kind == Kind.PunchScale)
        {
            // Swings out towards the amount and back, twice, dying away to rest at the end.
            float swing = (float)Math.Sin(percent * Math.PI * 4) * (1f - percent);
            value = new Vector3(_from.x + _to.x * swing, _from.y + _to.y * swing, _from.z + _to.z * swing);
        }
        else if (_kind == Kind.Move && _path != null && _path.Length > 0)
        {
            value = PathPoint(_ease(0f, 1f, percent));
        }
        else
        {
            Vector4 v = percent >= 1f ? _to : new Vector4(_ease(_from.x, _to.x, percent), _ease(_from.y, _to.y, percent), _ease(_from.z, _to.z, percent), _ease(_from.w, _to.w, percent));
            value = _kind == Kind.Value ? Shape(v, _args["from"]) : new Vector3(v.x, v.y, v.z);
        }
        if (_kind == Kind.Scale || _kind == Kind.PunchScale)
        {
            transform.localScale = (Vector3)value;
        }
        else if (_kind != Kind.Value && IsLocal)
        {
            transform.localPosition = (Vector3)value;
        }
        else if (_kind != Kind.Value)
        {
            transform.position = (Vector3)value;
        }
        Callback("onupdate", _kind == Kind.Value ? value : _args["onupdateparams"]);
    }

    /// <summary>
    /// Straight segments measured by length, whereas iTween curves the object through the nodes; a
    /// percent of 0.5 on nodes (0,0,0), (1,0,0), (1,3,0) gives total length 4, distance 2, so 1
    /// into the second segment, at (1,1,0).
    /// </summary>
    Vector3 PathPoint(float percent)
    {
        float length = 0f;
        for (int i = 0; i + 1 < _path.Length; i++)
        {
            length += Vector3.Distance(_path[i], _path[i + 1]);
        }
        float distance = percent * length;
        for (int i = 0; i + 1 < _path.Length; i++)
        {
            float segment = Vector3.Distance(_path[i], _path[i + 1]);
            if (distance <= segment || i + 2 == _path.Length)
            {
                return Vector3.Lerp(_path[i], _path[i + 1], segment > 0f ? distance / segment : 1f);
            }
            distance -= segment;
        }
        return _path[_path.Length - 1];
    }

    static Vector4 ToVector(object value)
    {
        if (value is Color)
        {
            Color c = (Color)value;
            return new Vector4(c.r, c.g, c.b, c.a);
        }
        if (value is Vector3)
        {
            Vector3 v = (Vector3)value;
            return new Vector4(v.x, v.y, v.z, 0f);
        }
        return new Vector4(Number(value, 0f), 0f, 0f, 0f);
    }

    static object Shape(Vector4 v, object like)
    {
        if (like is Color)
        {
            return new Color(v.x, v.y, v.z, v.w);
        }
        if (like is Vector3)
        {
            return new Vector3(v.x, v.y, v.z);
        }
        return v.x;
    }

    /// <summary>Stops here; a punch cut short settles back to rest first.</summary>
    void End()
    {
        // Only here does a stopped punch return to rest; iTween's Stop just removes the tween
        // component, leaving the object wherever the punch had swung it.
        if (_started && (_kind == Kind.PunchPosition || _kind == Kind.PunchScale))
        {
            Apply(1f);
        }
        _running = false;
        Destroy(this);
    }

    void Callback(string key, object argument)
    {
        object callback = _args[key];
        object target = _args[key + "target"];
        GameObject receiver = target == null ? gameObject : target as GameObject;
        if (callback is string && receiver != null)
        {
            receiver.SendMessage((string)callback, argument, SendMessageOptions.DontRequireReceiver);
        }
        else if (callback is Action)
        {
            ((Action)callback)();
        }
        else if (callback is Action<object>)
        {
            ((Action<object>)callback)(argument);
        }
    }

    #endregion

    #region Easing

    public static EasingFunction GetEasingFunction(EaseType easeType)
    {
        switch (easeType)
        {
            case EaseType.easeInQuad:
                return (start, end, value) => (end - start) * value * value + start;
            case EaseType.easeOutQuad:
                return (start, end, value) => -(end - start) * value * (value - 2f) + start;
            case EaseType.easeInOutQuad:
                return (start, end, value) => value < 0.5f
                    ? (end - start) * 2f * value * value + start
                    : -(end - start) * (2f * (value - 1f) * (value - 1f) - 1f) + start;
            case EaseType.easeInOutCubic:
                return (start, end, value) => value < 0.5f
                    ? (end - start) * 4f * value * value * value + start
                    : (end - start) * (4f * (value - 1f) * (value - 1f) * (value - 1f) + 1f) + start;
            case EaseType.easeOutExpo:
                return (start, end, value) => (end - start) * (1f - (float)Math.Pow(2, -10 * value)) + start;
            case EaseType.easeInCirc:
                return (start, end, value) => -(end - start) * ((float)Math.Sqrt(1f - value * value) - 1f) + start;
            case EaseType.easeOutBounce:
                return EaseOutBounce;
            case EaseType.easeInOutBounce:
                return (start, end, value) => value < 0.5f
                    ? (end - start) * 0.5f * (1f - EaseOutBounce(0f, 1f, 1f - 2f * value)) + start
                    : (end - start) * 0.5f * (1f + EaseOutBounce(0f, 1f, 2f * value - 1f)) + start;
            default:
                return (start, end, value) => start + (end - start) * value;
        }
    }

    static float EaseOutBounce(float start, float end, float value)
    {
        float bounce;
        if (value < 1f / 2.75f)
        {
            bounce = 7.5625f * value * value;
        }
        else if (value < 2f / 2.75f)
        {
            value -= 1.5f / 2.75f;
            bounce = 7.5625f * value * value + 0.75f;
        }
        else if (value < 2.5f / 2.75f)
        {
            value -= 2.25f / 2.75f;
            bounce = 7.5625f * value * value + 0.9375f;
        }
        else
        {
            value -= 2.625f / 2.75f;
            bounce = 7.5625f * value * value + 0.984375f;
        }
        return (end - start) * bounce + start;
    }

    #endregion
}
