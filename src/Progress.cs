/*
 * The loading screen's progress: fraction, bytes and the texts it shows.
 */
public class Progress
{
    public float Percent01;
    public long DownloadedBytes;
    public long TotalBytes;
    public string Details;
    public string Phase;
    public string LargeTitleText;
}
