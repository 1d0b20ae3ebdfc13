namespace MELVOLIN.Contracts;

/// <summary>
/// A dataset that a table view is connected to.
/// </summary>
public interface IDataset
{
    string ConnectionPath { get; }

    string DatasetName { get; }

    string Name { get; }

    bool IsLayer { get; }

    object AsGpParameter { get; }

    bool AddNewLayerFromSelection();
}
