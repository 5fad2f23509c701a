/// <summary>
/// Data holder whose only field is the response string of a received reply.
/// </summary>
public class DC_Receive_ParsingAnswer
{
    public string response;
}
