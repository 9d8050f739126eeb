using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class GameManager : MonoBehaviour
{
    [SerializeField] private VisualizerUIController m_visualizerUIController;
    [SerializeField] private VisualizerGlobals m_vg;

    public int meshTransfersFailed = 0;

    FixtureMultiLED lastFixtureMultiLED;
    FixtureMovingHead lastFixtureMovingHead;
    ObjectMatrix lastObjectMatrix;

    /// <summary>
    /// Grows the list with null slots so an object id can be used directly as its index; an id past
    /// the end pads the gap, and an existing slot is overwritten.
    /// </summary>
    private void AddToList(System.Collections.IList list, int position, ObjectBase obj)
    {
        while (list.Count <= position)
            list.Add(null);
        list[position] = obj;
    }

    UDPReceive udpReceive;
    GameObject ixdeviaRoot;

    /// <summary>
    /// All created objects are parented under the root made here, so DeleteAll can clear a refresh
    /// by walking its children.
    /// </summary>
    void Start()
    {
        m_vg.LoadObjects();
        udpReceive = this.gameObject.GetComponent<UDPReceive>();
        ixdeviaRoot = new GameObject("Ixdevia");
        m_visualizerUIController.OnFogChange += value => m_vg.FogLevel = value;
    }

    // --- Resumo do que acontece na tela, para o painel "EXTERNAL" ---
    int refreshExpected = 0, refreshReceived = 0; // pacotes que o refresh contou vs. que chegaram
    float refreshStartedAt = 0f;

    /// <summary>
    /// Set one second after the last refresh packet; a value of zero means the last refresh arrived
    /// complete.
    /// </summary>
    public int lastRefreshMissing = 0;  // pacotes do ultimo refresh que nao chegaram (perdidos na rede)
    public int packetErrors = 0;        // pacotes que tiveram o processamento interrompido
    public string lastPacketError = "";

    /// <summary>
    /// One-line summary for the on-screen panel; empty until a UDPReceive component is found.
    /// </summary>
    public string StatusText
    {
        get
        {
            if (udpReceive == null)
                return "";
            string s = "pacotes " + udpReceive.packetsReceived +
                       " | fila " + udpReceive.QueuedCount +
                       " | descartados " + udpReceive.packetsDropped +
                       " | erros " + packetErrors;
            if (lastRefreshMissing > 0)
                s += " | refresh incompleto: faltaram " + lastRefreshMissing;
            if (meshTransfersFailed > 0)
                s += " | malhas incompletas " + meshTransfersFailed;
            if (!string.IsNullOrEmpty(udpReceive.lastError))
                s += " | " + udpReceive.lastError;
            return s;
        }
    }

    // Quantos pacotes (no maximo) sao processados num mesmo frame. Desenha os
    // objetos cedo, mesmo que ainda haja muita coisa na fila; o resto vem depois.
    public int maxPacketsPerFrame = 4000;

    /// <summary>
    /// The receiver is looked up again here because it may not have been there when Start ran.
    /// </summary>
    void Update()
    {
        if (udpReceive == null)
        {
            udpReceive = this.gameObject.GetComponent<UDPReceive>();
            if (udpReceive == null)
                return;
        }

        int processed = 0;
        byte[] packet;
        // The cap bounds per-frame work; packets left in the queue are handled on later frames, in
        // arrival order.
        while (processed < maxPacketsPerFrame && udpReceive.TryDequeue(out packet))
        {
            processed++;
            // Empty packets still count toward the cap but have no type byte to dispatch on.
            if (packet == null || packet.Length == 0)
                continue;
            try
            {
                ProcessPacket(packet);
            }
            catch (System.Exception e)
            {
                // Pacote fora do padrao: pula o pacote e segue a vida, sem matar Update().
                packetErrors++;
                lastPacketError = e.Message;
                // packet[0] is safe here because empty packets were skipped before ProcessPacket.
                Debug.LogWarning("Ixdevia: pacote ignorado (" + (char)packet[0] + ", " + packet.Length +
                                 " bytes): " + e.Message);
            }
        }

        // Conta o refresh depois que os pacotes de apagagem/criacao pararam de
        // chegar. Se faltou algum, vai constar no painel abaixo.
        if (!refreshChecked && Time.time - refreshStartedAt > 1.0f)
        {
            refreshChecked = true;
            // More packets than announced gives a negative value, which the else branch turns into
            // zero.
            lastRefreshMissing = refreshExpected - refreshReceived;
            if (lastRefreshMissing > 0)
                Debug.LogWarning("Ixdevia: refresh incompleto, faltaram " + lastRefreshMissing + " de " + refreshExpected
                    + " pacotes (perda UDP?)");
            else
                lastRefreshMissing = 0;
        }

        // Fade-out objects are stepped every frame, even on frames where no packet arrived.
        foreach (var obj in objectSimpleFadeOutList)
        {
            if (obj != null)
                obj.ProcessColors();
        }
    }

    /// <summary>
    /// The first byte picks the handler. A short payload is not caught by each handler: it sets
    /// Truncated, and the exception at the end of this method turns that into a counted packet
    /// error.
    /// </summary>
    private void ProcessPacket(byte[] data)
    {
        ixdeviaDataProcessor.SetPacket(data);
        byte packetType = ixdeviaDataProcessor.ReadByte();

        switch (packetType)
        {
            case (byte)'*': // todos os objetos somem, uma refresh no ixdevia foi pedida
                DeleteAll();
                // The announced count appears to include the '*' packet itself, hence the minus
                // one; with a count of 0 or 1 the check is marked done right away.
                refreshExpected = ixdeviaDataProcessor.ReadUnsignedInteger() - 1;
                refreshReceived = 0;
                refreshStartedAt = Time.time;
                refreshChecked = refreshExpected <= 0;
                break;

            case (byte)'+': // Novo Objeto
                refreshReceived++;
                refreshStartedAt = Time.time;
                CreateObject();
                break;

            case (byte)'!': // mapeamento de pixel (LED) de um objeto
            {
                refreshReceived++;
                refreshStartedAt = Time.time;
                int objectId = ixdeviaDataProcessor.ReadUnsignedInteger();
                ixdeviaDataProcessor.ReadUnsignedSmallInteger(); // endereco DMX inicial (nao usado aqui)
                ObjectMatrix target =
                    (objectId >= 0 && objectId < objectMatrixList.Count) ? objectMatrixList[objectId] : null;
                // Falls back to the last matrix created, so a mapping whose id does not match
                // still lands on the fixture it most likely follows.
                if (target == null) // cai de volta para o ultimo objeto matriz criado, se o id nao bate
                    target = lastObjectMatrix;

                if (target != null)
                {
                    System.Collections.Generic.List<XY> mapping = new System.Collections.Generic.List<XY>();
                    const int maxPixels = 250;
                    const int mappingEnd = 9999;
                    // Reads at most 250 pixels; a coordinate of 9999 on either axis, or the end of
                    // the packet, stops the list early.
                    for (int count = 0; count < maxPixels && ixdeviaDataProcessor.Remaining > 0; count++)
                    {
                        int x = ixdeviaDataProcessor.ReadUnsignedSmallInteger();
                        int y = ixdeviaDataProcessor.ReadUnsignedSmallInteger();
                        if (ixdeviaDataProcessor.Truncated || x == mappingEnd || y == mappingEnd)
                            break;
                        mapping.Add(new XY(x, y));
                    }

                    target.AddMappedPixels(mapping);
                }
                break;
            }

            case (byte)'#': // malha de volume de um objeto (inicio)
                refreshReceived++;
                refreshStartedAt = Time.time;
                MeshStart();
                break;

            case (byte)'$': // malha de volume de um objeto (dados)
                refreshReceived++;
                refreshStartedAt = Time.time;
                MeshData();
                break;

            case (byte)'%': // malha de volume de um objeto (fim, monta a malha)
                refreshReceived++;
                refreshStartedAt = Time.time;
                MeshEnd();
                break;

            case (byte)'1': // Atualizar objeto (Sinalizador)
            {
                int id = ixdeviaDataProcessor.ReadUnsignedSmallInteger();
                // The same id can be present in both the simple list and the fade-out list, and
                // both receive the data. The Count check keeps an id past the end from throwing.
                if (objectSimpleList.Count > id && objectSimpleList[id] != null)
                    objectSimpleList[id].ReadData(ixdeviaDataProcessor);
                if (objectSimpleFadeOutList.Count > id && objectSimpleFadeOutList[id] != null)
                    objectSimpleFadeOutList[id].ReadData(ixdeviaDataProcessor);
            }
                break;

            case (byte)'2': // Atualizar objeto (Complexo)
            {
                int id = ixdeviaDataProcessor.ReadUnsignedSmallInteger();
                if (objectComplexList.Count > id && objectComplexList[id] != null)
                    objectComplexList[id].ReadData(ixdeviaDataProcessor);
            }
                break;

            case (byte)'3': // Atualizar objeto (Matriz)
            {
                int id = ixdeviaDataProcessor.ReadUnsignedSmallInteger();
                if (objectMatrixList.Count > id && objectMatrixList[id] != null)
                    objectMatrixList[id].ReadData(ixdeviaDataProcessor);
            }
                break;

            // Pacotes de banco de dados (load/save): nao tratados aqui
            case (byte)'"': // novo banco de dados
                break;
            case (byte)'&':
                break;
            case (byte)'\'':
                break;
            case (byte)'(': // Array de objetos
                break;
            case (byte)')': // Array de objetos
                break;
        }

        // Pacote menor do que o esperado para este tipo (payload curto ou malformado)
        if (ixdeviaDataProcessor.Truncated)
            throw new System.Exception("pacote menor que o esperado");
    }

    // --- Malha de volume por objeto (pacotes '#','$','%') ---
    // Protocolo do pacote de dados da malha (segue o byte de tipo '$'):
    //   int objeto, int transferencia, ushort indice do pedaco, ushort tamanho, dados
    System.Collections.Generic.Dictionary<int, MeshTransfer> meshTransfers = new System.Collections.Generic.Dictionary<int, MeshTransfer>();
    // Malhas ja montadas, guardadas pelo crc, para uma
    // fixture recriada com o mesmo conteudo nao precisar de outro envio de malha.
    System.Collections.Generic.Dictionary<uint, Mesh> meshCache = new System.Collections.Generic.Dictionary<uint, Mesh>();
    // Cor de cada face das malhas do cache (ver FixtureMesh.SubMeshColors).
    System.Collections.Generic.Dictionary<uint, Color32[]> meshColorCache = new System.Collections.Generic.Dictionary<uint, Color32[]>();

    private FixtureMesh MeshObjectById(int objectId)
    {
        if (objectId >= 0 && objectId < objectMeshList.Count)
            return objectMeshList[objectId];
        return null;
    }

    /// <summary>
    /// Starts a chunked mesh transfer. A second start for the same object replaces any transfer
    /// still pending for it.
    /// </summary>
    private void MeshStart()
    {
        int objectId = ixdeviaDataProcessor.ReadUnsignedInteger();
        uint transferId = (uint)ixdeviaDataProcessor.ReadUnsignedInteger();
        ixdeviaDataProcessor.ReadUnsignedInteger(); // flags (reservado)
        ixdeviaDataProcessor.ReadUnsignedInteger(); // reservado
        Vector3 bmin = new Vector3(ReadF32(), ReadF32(), ReadF32());
        Vector3 bmax = new Vector3(ReadF32(), ReadF32(), ReadF32());
        uint crc = (uint)ixdeviaDataProcessor.ReadUnsignedInteger();
        int totalBytes = ixdeviaDataProcessor.ReadUnsignedInteger();
        int packets = ixdeviaDataProcessor.ReadUnsignedSmallInteger();

        // A short header leaves the object unchanged and registers no transfer.
        if (ixdeviaDataProcessor.Truncated)
            return;

        FixtureMesh om = MeshObjectById(objectId);
        if (om == null)
            return;

        // O volume padrao aparece na hora; o da malha chega em pacotes.
        om.ShowPlaceholder(bmin, bmax);

        MeshTransfer tr = new MeshTransfer(packets);
        tr.objectId = objectId;
        tr.transferId = transferId;
        tr.crc = crc;
        tr.totalBytes = totalBytes;
        tr.bmin = bmin;
        tr.bmax = bmax;

        Mesh cached;
        // On a crc hit the mesh is shown at once; the transfer is still stored, so the matching
        // end packet can remove it, and its data chunks are ignored.
        if (meshCache.TryGetValue(crc, out cached) && cached != null)
        {
            // Mesmo conteudo ja recebido antes: usa a malha do cache, sem esperar a transferencia.
            Color32[] cachedColors;
            meshColorCache.TryGetValue(crc, out cachedColors);
            om.UseSharedMesh(cached, crc, cachedColors);
            tr.useCache = true;
        }

        meshTransfers[objectId] = tr;
    }

    private void MeshData()
    {
        int objectId = ixdeviaDataProcessor.ReadUnsignedInteger();
        uint transferId = (uint)ixdeviaDataProcessor.ReadUnsignedInteger();
        int chunkIndex = ixdeviaDataProcessor.ReadUnsignedSmallInteger();
        int chunkLength = ixdeviaDataProcessor.ReadUnsignedSmallInteger();

        if (ixdeviaDataProcessor.Truncated)
            return;

        MeshTransfer tr;
        // Chunks from an older transfer id, or for a transfer already served from the cache, are
        // dropped.
        if (!meshTransfers.TryGetValue(objectId, out tr) || tr.transferId != transferId || tr.useCache)
            return;

        if (chunkIndex < 0 || chunkIndex >= tr.packets)
            return;
        // O tamanho do pedaco vem do proprio pacote: se extrapolar o buffer, descarta, nunca le fora.
        if (chunkLength < 0 || chunkLength > ixdeviaDataProcessor.Remaining)
            return;

        byte[] chunk = new byte[chunkLength];
        // Copies from the current position, i.e. the bytes that follow the 12-byte chunk header.
        System.Buffer.BlockCopy(ixdeviaDataProcessor.array, ixdeviaDataProcessor.Position, chunk, 0, chunkLength);

        // Pacote repetido (retransmissao): so conta uma vez.
        if (tr.chunks[chunkIndex] == null)
            tr.received++;
        tr.chunks[chunkIndex] = chunk;
    }

    private void MeshEnd()
    {
        int objectId = ixdeviaDataProcessor.ReadUnsignedInteger();
        uint transferId = (uint)ixdeviaDataProcessor.ReadUnsignedInteger();
        uint crc = (uint)ixdeviaDataProcessor.ReadUnsignedInteger();

        if (ixdeviaDataProcessor.Truncated)
            return;

        MeshTransfer tr;
        if (!meshTransfers.TryGetValue(objectId, out tr) || tr.transferId != transferId)
            return;

        // The transfer is removed before the outcome is known, so a late chunk after the end
        // packet is ignored.
        meshTransfers.Remove(objectId);

        if (tr.useCache)
            return; // ja foi mostrada a partir do cache de malhas

        FixtureMesh om = MeshObjectById(objectId);
        if (om == null)
            return;

        byte[] data = tr.Complete ? tr.Assemble() : null;
        if (data == null || !om.BuildFromLKM3(data, crc))
        {
            // Transferencia incompleta, malha invalida ou crc diferente: mantem o volume padrao
            // e nao guarda nada no cache.
            meshTransfersFailed++;
            Debug.LogWarning("Ixdevia: malha do objeto " + objectId + " incompleta (" + tr.received + "/" +
                             tr.packets + " pacotes); mostrando o volume.");
            return;
        }

        // Only meshes that built successfully enter the cache, keyed by the crc sent in the end
        // packet.
        meshCache[crc] = om.CurrentMesh;
        meshColorCache[crc] = om.SubMeshColors;
    }

    // Le um float de 4 bytes do pacote
    private float ReadF32()
    {
        int position = ixdeviaDataProcessor.Position;
        if (ixdeviaDataProcessor.Remaining < 4)
        {
            // A 4-byte read that cannot fit is what sets Truncated and moves the cursor to the
            // end.
            ixdeviaDataProcessor.ReadUnsignedInteger(); // marca o pacote como truncado
            return 0f;
        }
        float value = System.BitConverter.ToSingle(ixdeviaDataProcessor.array, position);
        // The cursor is advanced by hand because BitConverter reads without moving it.
        ixdeviaDataProcessor.ResetTo(position + 4);
        return value;
    }

    private void DeleteAll()
    {
        if (ixdeviaRoot == null)
            ixdeviaRoot = new GameObject("Ixdevia");

        // Destroi os materiais dos filhos antes de apagar os GameObjects, para que
        // copias de material nao fiquem para tras depois de cada refresh.
        Renderer[] renderers = ixdeviaRoot.GetComponentsInChildren<Renderer>(true);
        foreach (var r in renderers)
        {
            // .materials (so num Renderer pego no runtime) cria, se preciso, uma copia sob demanda,
            // garantindo que o que esta sendo destruido aqui e so a copia deste objeto, nunca o
            // material compartilhado do prefab original.
            foreach (var mat in r.materials)
            {
                if (mat != null)
                    Destroy(mat);
            }
        }

        // Walks backwards so the index stays valid while children are removed.
        for (int t = ixdeviaRoot.transform.childCount - 1; t >= 0; t--)
            Destroy(ixdeviaRoot.transform.GetChild(t).gameObject);

        // Lists are cleared so ids from the next refresh start from empty slots; the mesh cache is
        // kept across refreshes on purpose, so identical meshes need no resend.
        objectSimpleList.Clear();
        objectSimpleFadeOutList.Clear();
        objectComplexList.Clear();
        objectMatrixList.Clear();
        objectMeshList.Clear();
        meshTransfers.Clear();
        m_vg.fogLights.Clear();
        dummyObjects.Clear();
        lastFixtureMultiLED = null;
        lastFixtureMovingHead = null;
        lastObjectMatrix = null;
    }

    private void CreateObject()
    {
        GameObject go = null;

        // Rewinds to just after the type byte, so the packet's fields are read from the start
        // regardless of what was read before.
        ixdeviaDataProcessor.ResetTo(1);
        ixdeviaDataProcessor.ReadUnsignedInteger(); // id do evento da protocinesis
        int id = ixdeviaDataProcessor.ReadUnsignedInteger(); // Este id deve ser único para identificar o objeto

        byte objectType = ixdeviaDataProcessor.ReadByte();
        int sx = ixdeviaDataProcessor.ReadSignedInteger();
        int sy = ixdeviaDataProcessor.ReadSignedInteger();
        int sz = ixdeviaDataProcessor.ReadSignedInteger();
        // X is negated, which mirrors the sender's X axis into Unity's. Positions and scales are
        // in 1/10000 units, so 25000 means 2.5; rotations are in tenths of a degree, so 900 means
        // 90°.
        int px = -ixdeviaDataProcessor.ReadSignedInteger();
        int py = ixdeviaDataProcessor.ReadSignedInteger();
        int pz = ixdeviaDataProcessor.ReadSignedInteger();
        int rz = ixdeviaDataProcessor.ReadSignedSmallInteger();
        int rx = ixdeviaDataProcessor.ReadSignedSmallInteger();
        int ry = ixdeviaDataProcessor.ReadSignedSmallInteger();
        byte r = ixdeviaDataProcessor.ReadByte();
        byte g = ixdeviaDataProcessor.ReadByte();
        byte b = ixdeviaDataProcessor.ReadByte();
        byte k = ixdeviaDataProcessor.ReadByte();
        byte alpha = ixdeviaDataProcessor.ReadByte();
        int qtX = ixdeviaDataProcessor.ReadUnsignedSmallInteger();
        int qtY = ixdeviaDataProcessor.ReadUnsignedSmallInteger();
        int typePixel = ixdeviaDataProcessor.ReadUnsignedSmallInteger();
        int options = ixdeviaDataProcessor.ReadUnsignedSmallInteger();
        int indInitProtocinesis = ixdeviaDataProcessor.ReadUnsignedSmallInteger();
        int indInitDMX = ixdeviaDataProcessor.ReadUnsignedSmallInteger();
        int order = ixdeviaDataProcessor.ReadUnsignedSmallInteger();
        int presenceSensor = ixdeviaDataProcessor.ReadUnsignedSmallInteger();
        string extraData = ixdeviaDataProcessor.ReadString(30);

        // Pacote curto / malformado (faltaram bytes ou vetor zerado): nao cria o objeto
        if (ixdeviaDataProcessor.Truncated)
            return;

        // Indice do objeto nas listas de objetos (e nos pacotes de atualizacao). Um valor fora
        // de 0..65535 corromperia essas listas.
        if (id < 0 || id > ushort.MaxValue)
            return;

        bool hasMesh = false;    // primitiva generica: recebe a cor do objeto
        bool applyTrasform = true; // se aplica escala/rotacao no objeto criado depois

        switch (objectType)
        {
            case (byte)'B': // brut
                {
                    go = Instantiate(m_vg.objFixtures[ObjectsFixture.Brut1],
                        new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f),
                        Quaternion.identity);

                    FixtureBrut fb = new FixtureBrut(go, m_vg, k, alpha, qtX, qtY);
                    AddToList(objectSimpleFadeOutList, id, fb);
                }
                break;
            case (byte)'C': // LEDRound2 (com acessórios)
                {
                    go = Instantiate(m_vg.objFixtures[ObjectsFixture.LEDRound2],
                        new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f),
                        Quaternion.identity);

                    FixtureLEDRoundExt fb = new FixtureLEDRoundExt(go, m_vg, k, alpha);
                    AddToList(objectComplexList, id, fb);
                }
                break;
            // A dummy opens a group: every object created until the matching 'E' is parented to
            // it. Its transform is forced to unit scale with no rotation.
            case (byte)'D': // Cria um dummy para agrupar outros objetos
                {
                    go = new GameObject("IxdeviaGroup");
                    dummyObjects.Push(go);
                    sx = 10000;
                    sy = 10000;
                    sz = 10000;
                    rx = 0;
                    ry = 0;
                    rz = 0;
                }
                break;
            case (byte)'E': // Fecha o grupo aberto pelo ultimo dummy
                {
                    // Closing a group sets its position only now, and it then takes part in the
                    // parenting below as an ordinary object.
                    if (dummyObjects.Count > 0)
                    {
                        go = dummyObjects.Pop();
                        go.transform.position = new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f);
                    }
                }
                break;
            case (byte)'F': // Cria um objeto Pyramid
                {
                    go = Instantiate(m_vg.objPrimitive[ObjectsPrimitive.Pyramid],
                        new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f),
                        Quaternion.identity);
                    hasMesh = true;
                }
                break;
            case (byte)'G': // MovingPanelRound
                {
                    go = Instantiate(m_vg.objFixtures[ObjectsFixture.MovingPanelRound1],
                        new Vector3(0.0f, 0.0f, 0.0f),
                        Quaternion.identity);
                    FixtureMovingPanelRound fb = new FixtureMovingPanelRound(go, m_vg, qtX, qtY, typePixel > 0, options > 0,
                        indInitProtocinesis, (byte)indInitDMX, (byte)order, presenceSensor != 1);
                    go.transform.position = new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f);
                    AddToList(objectMatrixList, id, fb);
                    lastObjectMatrix = fb;
                }
                break;
            case (byte)'H': // MovingPanel
                {
                    go = Instantiate(m_vg.objFixtures[ObjectsFixture.MovingPanel1],
                        new Vector3(0.0f, 0.0f, 0.0f),
                        Quaternion.identity);
                    FixtureMovingPanel fb = new FixtureMovingPanel(go, m_vg, qtX, qtY, typePixel > 0, options > 0,
                        indInitProtocinesis, (byte)indInitDMX, (byte)order, presenceSensor != 1);
                    go.transform.position = new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f);
                    AddToList(objectMatrixList, id, fb);
                    lastObjectMatrix = fb;
                }
                break;
            case (byte)'I': // scan round
                {
                    go = Instantiate(m_vg.objFixtures[ObjectsFixture.Scan1],
                        new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f),
                        Quaternion.identity);

                    FixtureScan fb = new FixtureScan(go, m_vg, k, alpha);
                    AddToList(objectComplexList, id, fb);
                    // 1800 tenths of a degree turns the scan 180° around Y.
                    ry += 1800;
                }
                break;
            case (byte)'J': // PanelZ simples
                {
                    go = Instantiate(m_vg.objFixtures[ObjectsFixture.PanelZ1],
                        new Vector3(0.0f, 0.0f, 0.0f),
                        Quaternion.identity);

                    FixturePanelZ fb = new FixturePanelZ(go, m_vg, qtX, qtY, typePixel > 0, options > 0,
                        indInitProtocinesis, false);
                    go.transform.position = new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f);
                    AddToList(objectMatrixList, id, fb);
                    lastObjectMatrix = fb;
                }
                break;
            case (byte)'K': // LEDRect2
                {
                    go = Instantiate(m_vg.objFixtures[ObjectsFixture.LEDRect2],
                        new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f),
                        Quaternion.identity);

                    FixtureLEDRectExt fb = new FixtureLEDRectExt(go, m_vg, k, alpha);
                    AddToList(objectComplexList, id, fb);
                }
                break;
            case (byte)'L': // multiled
                {
                    // Host do protocolo Ixdevia: alguns fixtures multiled vem com um painel anexado.
                    // Esse painel auxiliar compartilha o mesmo objeto, entao na visualizacao a gente
                    // simplesmente desliga o que ele controla e nao cria um objeto a mais na arvore
                    // do que o necessario.
                    go = Instantiate(m_vg.objFixtures[ObjectsFixture.Panel1],
                        new Vector3(0.0f, 0.0f, 0.0f),
                        Quaternion.identity);

                    bool typeVertical = (presenceSensor & 1) == 1;
                    bool typeAux = (presenceSensor & 2) == 2; // esse painel e anexo de um multiled
                    bool typeSensor = (presenceSensor & 4) == 4; // tem sensor de presenca

                    // An auxiliary panel attaches to the most recent non-aux multiled and then
                    // clears that link, so each multiled takes at most one auxiliary panel;
                    // without a host the panel is discarded.
                    if (typeAux)
                    {
                        if (lastFixtureMultiLED != null)
                        {
                            FixtureMultiLED fb = new FixtureMultiLED(go, lastFixtureMultiLED, m_vg, qtX, qtY,
                                typePixel > 0, options > 0, typeVertical, indInitProtocinesis, (byte)indInitDMX, (byte)order);
                            AddToList(objectMatrixList, id, fb);
                            lastObjectMatrix = fb;
                            lastFixtureMultiLED.AttachAccessory(go, typeSensor, sx, sy);
                            lastFixtureMultiLED = null;
                            applyTrasform = false; // o accessory ja assume a escala/posicao desse painel
                        }
                        else
                        {
                            Destroy(go);
                            go = null;
                        }
                    }
                    else
                    {
                        FixtureMultiLED fb = new FixtureMultiLED(go, null, m_vg, qtX, qtY,
                            typePixel > 0, options > 0, typeVertical, indInitProtocinesis, (byte)indInitDMX, (byte)order);
                        lastFixtureMultiLED = fb;
                        go.transform.position = new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f);
                        AddToList(objectMatrixList, id, fb);
                        lastObjectMatrix = fb;
                    }
                }
                break;
            case (byte)'M': // moving head
                {
                    go = Instantiate(m_vg.objFixtures[ObjectsFixture.Movinghead1],
                        new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f),
                        Quaternion.identity);

                    FixtureMovingHead fb = new FixtureMovingHead(go, m_vg, k, alpha);
                    lastFixtureMovingHead = fb;
                    AddToList(objectComplexList, id, fb);
                }
                break;
            case (byte)'N': // Panel simple
                {
                    go = Instantiate(m_vg.objFixtures[ObjectsFixture.Panel1],
                        new Vector3(0.0f, 0.0f, 0.0f),
                        Quaternion.identity);

                    FixturePanel fb = new FixturePanel(go, m_vg, qtX, qtY, typePixel > 0, options > 0, false);
                    go.transform.position = new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f);
                    AddToList(objectMatrixList, id, fb);
                    lastObjectMatrix = fb;
                }
                break;
            case (byte)'O': // Cone
                {
                    go = Instantiate(m_vg.objPrimitive[ObjectsPrimitive.Cone],
                        new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f),
                        Quaternion.identity);
                    hasMesh = true;
                }
                break;
            case (byte)'P': // LEDRound1
                {
                    go = Instantiate(m_vg.objFixtures[ObjectsFixture.LEDRound1],
                        new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f),
                        Quaternion.identity);

                    FixtureLEDRound fb = new FixtureLEDRound(go, m_vg, k, alpha);
                    AddToList(objectSimpleList, id, fb);
                }
                break;
            case (byte)'Q': // MovingHeadRing
                {
                    // A ring with no moving head before it is skipped and no object is created.
                    if (lastFixtureMovingHead != null)
                    {
                        go = Instantiate(m_vg.objFixtures[ObjectsFixture.Ring1],
                            new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f),
                            Quaternion.identity);
                        int qtPixelsRing = qtX;
                        int indInitPixelsProtocinesisRing = qtY;
                        bool isPixelSymetric = typePixel == 1;

                        FixtureAccessoryMovingHeadRing fb = new FixtureAccessoryMovingHeadRing(go,
                            qtPixelsRing, indInitPixelsProtocinesisRing, isPixelSymetric);
                        lastFixtureMovingHead.AttachAccessoryRing(fb);
                        AddToList(objectMatrixList, id, fb);
                        lastObjectMatrix = fb;
                        applyTrasform = false; // o accessory ja assume a escala/posicao desse anel
                    }
                }
                break;
            case (byte)'R': // Ribalta
                {
                    go = Instantiate(m_vg.objFixtures[ObjectsFixture.Ribalta1],
                        new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f),
                        Quaternion.identity);
                    FixtureRibalta fb = new FixtureRibalta(go, m_vg, qtX, qtY, typePixel > 0, options > 0, indInitProtocinesis, (byte)indInitDMX, (byte)order);
                    AddToList(objectMatrixList, id, fb);
                    lastObjectMatrix = fb;
                }
                break;
            case (byte)'S': // Sphere
                {
                    go = Instantiate(m_vg.objPrimitive[ObjectsPrimitive.Sphere],
                        new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f),
                        Quaternion.identity);
                    hasMesh = true;
                }
                break;
            case (byte)'T': // LEDRect1
                {
                    go = Instantiate(m_vg.objFixtures[ObjectsFixture.LEDRect1],
                        new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f),
                        Quaternion.identity);
                    FixtureLEDRect fb = new FixtureLEDRect(go, m_vg, k, alpha);
                    AddToList(objectSimpleList, id, fb);
                }
                break;
            case (byte)'U': // Cube
                {
                    go = Instantiate(m_vg.objPrimitive[ObjectsPrimitive.Cube],
                        new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f),
                        Quaternion.identity);
                    hasMesh = true;
                }
                break;
            case (byte)'V': // Panel Z do tipo ledwall
                {
                    go = Instantiate(m_vg.objFixtures[ObjectsFixture.PanelZ1],
                        new Vector3(0.0f, 0.0f, 0.0f),
                        Quaternion.identity);

                    FixturePanel fb = new FixturePanel(go, m_vg, qtX, qtY, typePixel > 0, options > 0, true);
                    go.transform.position = new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f);
                    AddToList(objectMatrixList, id, fb);
                    lastObjectMatrix = fb;
                }
                break;
            case (byte)'W': // PanelZ simples
                {
                    go = Instantiate(m_vg.objFixtures[ObjectsFixture.PanelZ1],
                        new Vector3(0.0f, 0.0f, 0.0f),
                        Quaternion.identity);

                    FixturePanelZ fb = new FixturePanelZ(go, m_vg, qtX, qtY, typePixel > 0, options > 0,
                        indInitProtocinesis, true);
                    go.transform.position = new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f);
                    AddToList(objectMatrixList, id, fb);
                    lastObjectMatrix = fb;
                }
                break;
            case (byte)'X': // HD
                {
                    // qtX picks the HD model, counting from 1, so 1 means objHD[0]; out-of-range
                    // values create nothing.
                    if (qtX >= 1 && m_vg.objHD.Count >= qtX)
                    {
                        go = Instantiate(m_vg.objHD[qtX - 1],
                            new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f),
                            Quaternion.identity);
                    }
                }
                break;
            case (byte)'Z': // Objeto com malha poligonal (sem fluorescencia)
                {
                    go = Instantiate(m_vg.objPrimitive[ObjectsPrimitive.Cube],
                        new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f),
                        Quaternion.identity);
                    FixtureMesh fb = new FixtureMesh(go);
                    // Volume padrao ate o pedaco da malha chegar pela rede
                    fb.ShowPlaceholder(new Vector3(-0.5f, 0.0f, -0.5f), new Vector3(0.5f, 1.0f, 0.5f));
                    AddToList(objectMeshList, id, fb);
                    hasMesh = true;
                }
                break;
            case (byte)'Y': // Cilindro
                {
                    go = Instantiate(m_vg.objPrimitive[ObjectsPrimitive.Cylinder],
                        new Vector3(px / 10000.0f, py / 10000.0f, pz / 10000.0f),
                        Quaternion.identity);
                    // Example: a requested height of 20000 (2 units) becomes 10000, which on the
                    // height-2 cylinder gives 2 units.
                    sy = (int)(sy * 0.5); // o cilindro do Unity tem altura 2, por isso * 0.5
                    hasMesh = true;
                }
                break;
        }

        if (go != null)
        {
            if (!string.IsNullOrEmpty(extraData))
                go.name = extraData;

            if (applyTrasform)
            {
                go.transform.localScale = new Vector3(sx / 10000.0f, sy / 10000.0f, sz / 10000.0f);
                // The rotations are applied in the order Y, then X, then Z; changing that order
                // changes the final orientation.
                go.transform.Rotate(0f, -ry / 10.0f, 0f);
                go.transform.Rotate(-rx / 10.0f, 0f, 0f);
                go.transform.Rotate(0, 0f, -rz / 10.0f);
            }

            // While a group is open, objects go under its top; the group's own GameObject is not
            // parented to itself, and waits under the root until it closes, so a refresh clears it.
            if (dummyObjects.Count > 0 && dummyObjects.Peek() != go)
            {
                go.transform.parent = dummyObjects.Peek().transform;
            }
            else if (go.transform.parent == null)
            {
                go.transform.SetParent(ixdeviaRoot.transform, worldPositionStays: true);
            }

            // Volumes sem imagem propria (primitivas genericas) ganham a cor do Ixdevia.
            // Via MaterialPropertyBlock, nao por material:
            // isso evita gerar um material novo por objeto a cada refresh, mantendo a contagem
            // de objetos estavel entre varias operacoes.
            if (hasMesh)
            {
                MeshRenderer mr = go.GetComponentInChildren<MeshRenderer>();
                if (mr != null)
                {
                    MaterialPropertyBlock mpb = new MaterialPropertyBlock();
                    mr.GetPropertyBlock(mpb);
                    mpb.SetColor("_Color", new Color32(r, g, b, 255));
                    mr.SetPropertyBlock(mpb);
                }
            }

            // The tag marks every object this manager creates.
            go.tag = "Ixdevia";
        }
    }

    IxdeviaDataProcessor ixdeviaDataProcessor = new IxdeviaDataProcessor();
    System.Collections.Generic.List<ObjectSimple> objectSimpleList = new System.Collections.Generic.List<ObjectSimple>();
    System.Collections.Generic.List<ObjectSimpleFadeOut> objectSimpleFadeOutList = new System.Collections.Generic.List<ObjectSimpleFadeOut>();
    System.Collections.Generic.List<ObjectComplex> objectComplexList = new System.Collections.Generic.List<ObjectComplex>();
    System.Collections.Generic.List<ObjectMatrix> objectMatrixList = new System.Collections.Generic.List<ObjectMatrix>();
    System.Collections.Generic.List<FixtureMesh> objectMeshList = new System.Collections.Generic.List<FixtureMesh>();
    System.Collections.Generic.Stack<GameObject> dummyObjects = new System.Collections.Generic.Stack<GameObject>();
    /// <summary>
    /// Starts true so that no refresh check runs before the first '*' arrives.
    /// </summary>
    bool refreshChecked = true; // nao ha refresh pendente por padrao (antes de chegar um '*')
}
