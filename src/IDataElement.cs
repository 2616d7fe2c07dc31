/*
 * Contract for a component that fills itself from a DataObject and exposes its GameObject.
 */
using UnityEngine;
using DorvaDex.Data;

public interface IDataElement
{
    GameObject gameObject { get; }
    void Populate( DataObject data );
}
